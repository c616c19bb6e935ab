/*
 * Checks that VssVelocity reads zero before a second position arrives, averages per-frame
 * velocities over its window, and reads zero again once the window size changes.
 */
using Ixtarex.Engine;
using Xunit;

namespace Ixtarex.VSS.Tests
{
    public class VssVelocityTests
    {
        [Fact]
        public void AveragesOverTheFrameWindowOnceValid()
        {
            var l_velocity = new VssVelocity { AverageFrameCount = 2 };
            var l_frame = new Time(0.5f);

            l_velocity.Update(new Vector3(0, 0, 0), l_frame);
            Assert.Equal(Vector3.Zero, l_velocity.Value);

            l_velocity.Update(new Vector3(1, 0, 0), l_frame);
            Assert.Equal(2f, l_velocity.Value.X, 3);

            l_velocity.Update(new Vector3(3, 0, 0), l_frame);
            // Moving 1 then 2 units in 0.5 seconds each gives speeds 2 and 4, which average to 3.
            Assert.Equal(3f, l_velocity.Value.X, 3);

            l_velocity.AverageFrameCount = 4;
            Assert.Equal(Vector3.Zero, l_velocity.Value);
        }
    }
}

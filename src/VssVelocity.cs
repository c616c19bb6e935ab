using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Ixtarex.VSS
{
    /// <summary>
    /// Velocity monitor class. Instances of this class approximate a velocity from successive position updates. The
    /// frame count over which the velocity is calculated can be set with <see cref="AverageFrameCount"/>.
    /// </summary>
    public class VssVelocity
    {
        /// <summary>
        /// The velocity vector.
        /// </summary>
        public Vector3 Value
        {
            // Reads zero until a velocity has been computed since the last reset.
            get { return m_isValid ? m_currentVelocity : Vector3.Zero; }
        }

        /// <summary>
        /// The frame count over which to calculate the velocity vector.
        /// </summary>
        public int AverageFrameCount
        {
            get { return m_averageFrameCount; }
            set
            {
                // The window is at least one frame. History gathered for the old window size is
                // discarded.
                m_averageFrameCount = Math.Max(1, value);
                Reset();
            }
        }

        /// <summary>
        /// Update the velocity monitor with the current position.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <param name="deltaTime">Delta time.</param>
        public void Update(Vector3 currentPosition, Time deltaTime)
        {
            if (m_previousPositions.Count > 0 && m_previousDeltaTimes.Count > 0)
            {
                var deltaPosition = currentPosition - m_previousPositions.Peek();
                // Time from the oldest stored position to now is the current delta plus every
                // stored delta after the oldest. For example, with stored deltas 0.1, 0.2 and 0.3
                // and a current delta of 0.4, it is 0.4 + 0.6 - 0.1 = 0.9 s.
                var deltaSeconds = deltaTime.Seconds + m_previousDeltaTimes.Sum() - m_previousDeltaTimes.Peek();
                // Zero or negative elapsed time keeps the previous velocity rather than dividing
                // by it.
                if (deltaSeconds > 0f)
                {
                    m_currentVelocity = deltaPosition / deltaSeconds;
                    m_isValid = true;
                }
            }

            // Dropping the oldest entry before adding the new one keeps at most AverageFrameCount
            // entries.
            if (m_previousPositions.Count >= AverageFrameCount)
                m_previousPositions.Dequeue();

            if (m_previousDeltaTimes.Count >= AverageFrameCount)
                m_previousDeltaTimes.Dequeue();

            m_previousPositions.Enqueue(currentPosition);
            m_previousDeltaTimes.Enqueue(deltaTime.Seconds);
        }

        /// <summary>
        /// Make the current monitor invalid, clearing all previous position values.
        /// </summary>
        public void Reset()
        {
            m_isValid = false;
            m_previousPositions.Clear();
            m_previousDeltaTimes.Clear();
        }

        // -------------------------------------- INTERN

        /*
         * Container to keep old position and delta time values, needed to determine the appropriate delta time between
         * each monitor feed update.
         */
        Queue<Vector3> m_previousPositions = new Queue<Vector3>();
        Queue<float> m_previousDeltaTimes = new Queue<float>();

        int m_averageFrameCount = 8;


        // Current velocity.
        Vector3 m_currentVelocity;
        // Validity check to avoid false spikes.
        bool m_isValid = false;
    }
}

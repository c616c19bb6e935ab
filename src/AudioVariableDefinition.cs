/*
 * Describes a named audio variable with a minimum, maximum and default. Equality and hashing use
 * only Label, so definitions with the same label but different ranges compare equal.
 */
namespace Ixtarex.VSS
{
	public class AudioVariableDefinition
	{
		public string Label { get; set; }
        public float Minimum { get; set; }
        public float Maximum { get; set; }
        public float Default { get; set; }
		
		override public bool Equals(object obj)
		{
            var p = obj as AudioVariableDefinition;
            return p != null && Label != null && Label.Equals(p.Label);
		}
		
		override public int GetHashCode()
		{
			if (Label != null)
			{
                return Label.GetHashCode();
            } 
            else
            {
			    return 0;
            }
		}
	}
}

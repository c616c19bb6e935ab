/*
 * Named list of states whose equality and hash depend only on Label.
 */
using System.Collections.Generic;

namespace Ixtarex.VSS
{
	public class AudioStateSetDefinition
	{
		public string Label { get; set; }
		public List<string> States { get; set; }

		override public bool Equals(object obj)
		{
			var p = obj as AudioStateSetDefinition;
			// A null Label is never equal to anything, not even another set with a null Label.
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

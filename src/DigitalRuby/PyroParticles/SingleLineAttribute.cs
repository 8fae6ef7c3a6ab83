/*
 * Attribute holding a tooltip string, set in its constructor and read-only from outside.
 */
using UnityEngine;

namespace DigitalRuby.PyroParticles
{
	public class SingleLineAttribute : PropertyAttribute
	{
		public SingleLineAttribute(string tooltip)
		{
			Tooltip = tooltip;
		}

		public string Tooltip { get; private set; }
	}
}

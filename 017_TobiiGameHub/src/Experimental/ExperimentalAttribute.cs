/*
 * MEF metadata attribute that tags an exported part with an experimental phase; the parameterless
 * constructor and the declared default both give Experimental.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Tobii.GameHub.Experimental
{
	[MetadataAttribute]
	public class ExperimentalAttribute : System.Attribute
	{
		public ExperimentalAttribute() { Phase = ExperimentalPhase.Experimental; }

		public ExperimentalAttribute(ExperimentalPhase phase)
		{
			Phase = phase;
		}

		[DefaultValue(ExperimentalPhase.Experimental)]
		public ExperimentalPhase Phase
		{
			get; set;
		}
	}
}

/*
 * Mutable message with a readiness flag, display text, a help link, a configure description and a
 * button title.
 */
using System;

namespace Tobii.GameHub.Messages
{
	public class HidMapperReadyMessage
	{
		public bool IsReady
		{
			get; set;
		}

		public string Text
		{
			get; set;
		}

		public Uri HelpUrl
		{
			get; set;
		}

		public string ConfigureHidDescription
		{
			get;
			set;
		}

		public string ConfigureButtonTitle
		{
			get;
			set;
		}
	}
}

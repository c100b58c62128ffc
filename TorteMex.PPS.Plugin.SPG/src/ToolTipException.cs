/*
 * Carries the title as the exception Message and wraps the message text and cause in a new
 * InnerException.
 */
using System;

namespace TorteMex.PPS.Plugin.SPG
{
	public class ToolTipException : Exception
	{
		public ToolTipException(string title, string message)
			:
			this(title, message, null)
		{
		}

		public ToolTipException(string title, string message, Exception innerException)
			:
			base(title, new Exception(message, innerException))
		{
		}
	}
}

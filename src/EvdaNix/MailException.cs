using System;

namespace MailRadar.EvdaNix
{
	public sealed class MailException : ApplicationException
	{
		private Exception	containedException;
		private string		customMessage;

		public string UserMessage
		{
			get { return customMessage; }
			set { customMessage = value; }
		}

		public MailException(Exception exception, string customMessag) 
		{
			this.containedException = exception;
			this.customMessage      = customMessag;
		}

		public MailException(string customMessag) 
		{
			this.containedException = null;
			this.customMessage      = customMessag;
		}
	}
}

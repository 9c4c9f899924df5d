/*
 * Carries a readable message through UserMessage and, when given, the exception it wraps; the mail
 * classes rethrow other failures as this type.
 */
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

		public MailException(Exception exception, string customMessage) 
		{
			this.containedException = exception;
			this.customMessage      = customMessage;
		}

		public MailException(string customMessage) 
		{
			this.containedException = null;
			this.customMessage      = customMessage;
		}
	}
}

/*
 * Declares four exception types that carry only a message and derive from ApplicationException,
 * two in the configurator namespace and two in the manager namespace.
 */
using System;

namespace com.hp.btb.cee.configurator
{
	/**
	* Exception for invalid input parameters (application level exception which
	* doesn't need stack trace).
	*/
	public class InvalidParamsException : System.ApplicationException 
	{
		/// <summary>
		/// Thrown by UpdateCeeConfig and setValues for missing or unconvertible params and when no
		/// client is usable.
		/// </summary>
		public InvalidParamsException(string message) : base(message) {}
	}

	public class ConfiguratorException : System.ApplicationException 
	{
		public ConfiguratorException(string message) : base(message) {}
	}
}

namespace com.hp.btb.cee.manager 
{
	public class InitException : System.ApplicationException 
	{
		public InitException(string message) : base(message) {}
	}
	public class InvalidRepositoryException : System.ApplicationException 
	{
		public InvalidRepositoryException(string message) : base(message) {}
	}
}

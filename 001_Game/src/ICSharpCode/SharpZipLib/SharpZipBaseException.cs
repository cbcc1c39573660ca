/*
 * Defines the root exception type for the compression library. It derives from
 * ApplicationException, accepts an optional message and inner exception, and is marked
 * serializable so it can be restored through the serialization constructor.
 */
using System;
using System.Runtime.Serialization;
using ICSharpCode.SharpZipLib;

namespace ICSharpCode.SharpZipLib
{
	/// <summary>
	/// An exception during decompression.
	/// </summary>
	[Serializable]
	public class SharpZipBaseException : ApplicationException
	{
		/// <summary>
		/// Deserialization constructor that the runtime serializer calls to rebuild the exception
		/// from stored data; being protected, it can be reached only by that mechanism and by
		/// subclasses.
		/// </summary>
		protected SharpZipBaseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		/// <summary>
		/// Initialise a new instance of <see cref="SharpZipBaseException" />.
		/// </summary>
		public SharpZipBaseException()
		{
		}

		/// <summary>
		/// Initialise a new instance of <see cref="SharpZipBaseException" /> with its message string.
		/// </summary>
		/// <param name="message">A <see cref="string"/> that describes the error.</param>
		public SharpZipBaseException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initialise a new instance of <see cref="SharpZipBaseException" />.
		/// </summary>
		/// <param name="message">A <see cref="string"/> that describes the error.</param>
		/// <param name="innerException">The <see cref="Exception"/> that caused this exception.</param>
		public SharpZipBaseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}

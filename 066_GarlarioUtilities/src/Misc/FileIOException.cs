/*
 * An IOException that can also carry the path involved and an arbitrary tag object, both set only
 * through the four-argument constructor and exposed read-only.
 */
namespace Garlario.Utilities.Misc
{
	using System;
	using System.IO;
	using System.Runtime.Serialization;



	/// <summary>
	/// Throw this exception for file IOExceptions
	/// </summary>
    [Serializable]
	public class FileIOException : IOException
	{
		#region Attribute

		private string _path;
        /// <summary>
        /// Excluded from serialization, so Tag is null on a deserialized copy; Path is also null
        /// there because the serialization constructor only restores the base data.
        /// </summary>
        [NonSerialized]
		private object _tag;

		#endregion



		#region Properties

        public string Path {
            get { return _path; }
        }


        public object Tag {
            get { return _tag; }
        }

		#endregion



		#region CTOR

        public FileIOException() 
            : base() { 
        }

        public FileIOException(string message) 
            : base(message) { 
        }

        public FileIOException(string message, Exception innerException) 
            : base(message, innerException) { 
        }

        protected FileIOException(SerializationInfo info, StreamingContext context) 
            : base(info, context) { 
        }

        public FileIOException(string message, string path, Exception innerException, object tag)
            : this(message, innerException)
		{
			_path = path;
			_tag = tag;
		}

		#endregion
	}
}

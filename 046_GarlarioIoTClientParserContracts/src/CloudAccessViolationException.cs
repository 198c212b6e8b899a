namespace Garlario.IoT.Client.Parser.Contracts
{
  #region Using Directives

  using System;
  using System.Runtime.Serialization;

  #endregion

  /// <summary>
  ///   The exception that is thrown if access to cloud service violates the administrative policy.
  /// </summary>
  [Serializable]
  public class CloudAccessViolationException : Exception
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="CloudAccessViolationException" /> class.
    /// </summary>
    public CloudAccessViolationException()
    {
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="CloudAccessViolationException" /> class.
    /// </summary>
    /// <param name="message"> The message to be set. </param>
    public CloudAccessViolationException(string message)
        : base(message)
    {
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="CloudAccessViolationException" /> class.
    /// </summary>
    /// <param name="message"> The message to be set. </param>
    /// <param name="inner"> The inner exception. </param>
    public CloudAccessViolationException(string message, Exception inner)
        : base(message, inner)
    {
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="CloudAccessViolationException" /> class.
    /// </summary>
    /// <param name="info"> The <see cref="SerializationInfo" />. </param>
    /// <param name="context"> The <see cref="StreamingContext" />. </param>
    protected CloudAccessViolationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    #endregion
  }
}

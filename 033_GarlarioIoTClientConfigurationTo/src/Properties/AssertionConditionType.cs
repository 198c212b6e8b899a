namespace Garlario.IoT.Client.ConfigurationTool.Properties
{
	/// <summary>
	/// Specifies the condition type
	/// </summary>
	/// <remarks>
	/// This enumeration is used in <see cref="AssertionConditionAttribute"/> annotation attribute
	/// </remarks>
	public enum AssertionConditionType
	{    
		/// <summary>
		/// Specifies that the method is an assertion method for the condition.
		/// </summary>
		IS_TRUE,
		/// <summary>
		/// Specifies that the method is an assertion method for the opposite condition.
		/// </summary>
		IS_FALSE,
		/// <summary>
		/// Specifies that the method is an assertion method for the null condition.
		/// </summary>
		IS_NULL,
		/// <summary>
		/// Specifies that the method is an assertion method for the not null condition.
		/// </summary>
		IS_NOT_NULL
	}
}

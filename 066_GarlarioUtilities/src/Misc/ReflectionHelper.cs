namespace Garlario.Utilities.Misc
{
	using System;
	using System.Reflection;

	/// <summary>
	/// The Reflection helper provids access to private types or members using the libraries reflection
	/// capabilities.
	/// <para>
	/// It makes the code more readable if the functionality is placed into a separate class
	/// </para>
	/// </summary>
    public sealed class ReflectionHelper
  {
        #region CTOR

        /// <summary>
        /// A private constructor keeps the class from being created, so it is used only through its
        /// static members.
        /// </summary>
        private ReflectionHelper()
        {
        }

        #endregion

        /// <summary>
        /// Creates an instance of classType without arguments in the constructor.
        /// </summary>
        /// <param name="classType">The class type to create an instance from.</param>
        /// <returns>An object containing the instantiated class type.</returns>
        public static object CreateInstance(Type classType)
        {
            //get the constructor of the class type
            ConstructorInfo ci = classType.GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.HasThis, Type.EmptyTypes, null);

            // GetConstructor returns null when the type has no public parameterless instance
            // constructor, and this line then throws NullReferenceException.
            return ci.Invoke(new Object[] { });
        }

        /// <summary>
        /// Sets the value of a non - public field.
        /// </summary>
        /// <param name="classType">The type of the class that holds the field to be set.</param>
        /// <param name="fieldName">The name of the field to be set.</param>
        /// <param name="instance">Can be null for static fields.</param>
        /// <param name="val">A value.</param>
        public static void SetNonPublicField(Type classType, string fieldName, object instance, object val)
        {
            // The flags match only instance fields that are not public. SetField takes the new
            // value as the single element of the argument array, and InvokeMember throws when no
            // field matches.
            classType.InvokeMember(fieldName, BindingFlags.Instance | BindingFlags.SetField | BindingFlags.NonPublic, null, instance, new object[] { val });
        }

        /// <summary>
        /// Gets the value of the given non-public field.
        /// </summary>
        /// <param name="classType">The type of the class that holds the field to get.</param>
        /// <param name="fieldName">The name of the field to get the value of.</param>
        /// <param name="instance">Can be null for static fields.</param>
        /// <returns>The value of the field.</returns>
        public static object GetNonPublicField(Type classType, string fieldName, object instance)
        {
            // GetField takes no arguments, so null is passed. A value-type field comes back boxed.
            return classType.InvokeMember(fieldName, BindingFlags.Instance | BindingFlags.GetField | BindingFlags.NonPublic, null, instance, null);
        }

        /// <summary>
        /// Sets the value of the given public property.
        /// </summary>
        /// <param name="classType">The type of the class that holds the field to be set.</param>
        /// <param name="propertyName">The name of the field to be set.</param>
        /// <param name="instance">Can be null for static fields.</param>
        /// <param name="val">A value.</param>
        public static void SetPublicProperty(Type classType, string propertyName, object instance, object val)
        {
            // Only one argument is passed, so only a plain public instance property with a setter
            // can match, not an indexer.
            classType.InvokeMember(propertyName, BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public, null, instance, new object[] { val });
        }

        /// <summary>
        /// Sets the value of the given public property.
        /// </summary>
        /// <param name="classType">The type of the class that holds the field to be set.</param>
        /// <param name="propertyName">The name of the field to be set.</param>
        /// <param name="instance">Can be null for static fields.</param>
        /// <param name="val">A value.</param>
        public static void SetNonPublicProperty(Type classType, string propertyName, object instance, object val)
        {
            // This is the same as SetPublicProperty, except that only non-public instance
            // properties match.
            classType.InvokeMember(propertyName, BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.NonPublic, null, instance, new object[] { val });
        }

        /// <summary>
        /// Gets the value of a given public property.
        /// </summary>
        /// <param name="classType">The type of the class that holds the field.</param>
        /// <param name="propertyName">The name of the property to get the value of.</param>
        /// <param name="instance">Can be null for static fields.</param>
        /// <returns>An object containing the value of the field.</returns>
        public static object GetPublicProperty(Type classType, string propertyName, object instance)
        {
            // A public instance property with a getter must exist under this name, otherwise
            // InvokeMember throws.
            return classType.InvokeMember(propertyName, BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public, null, instance, null);
        }
  
        /// <summary>
        /// Invokes a public method of a class.
        /// </summary>
        /// <param name="classType">The type of the class that holds the method to be invoked.</param>
        /// <param name="methodName">The name of the method to be invoked.</param>
        /// <param name="instance">Can be null for static fields.</param>
        /// <param name="values">An array with the parameter values.</param>
        /// <returns>An object with the returned value.</returns>
        public static object InvokePublicMethod(Type classType, string methodName, object instance, object[] values)
        {
            // The default binder picks the overload from the runtime types of values, in order. An
            // exception thrown inside the invoked method arrives wrapped in
            // TargetInvocationException.
            return classType.InvokeMember(methodName, BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public, null, instance, values);
        }

        /// <summary>
        /// Invokes a non-public method of a class.
        /// </summary>
        /// <param name="classType">The type of the class that holds the method to be invoked.</param>
        /// <param name="methodName">The name of the method to be invoked.</param>
        /// <param name="instance">Can be null for static fields.</param>
        /// <param name="values">An array with the parameter values.</param>
        /// <returns>An object with the returned value.</returns>
        public static object InvokeNonPublicMethod(Type classType, string methodName, object instance, object[] values)
        {
            // Only non-public instance methods match. Overload choice and exception wrapping work
            // as in InvokePublicMethod.
            return classType.InvokeMember(methodName, BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic, null, instance, values);
        }
    }
}

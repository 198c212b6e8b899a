using System;

namespace Garlario.IoT.Client.ConfigurationTool.Properties
{
	/// <summary>
	/// Specifies what is expected to be done with collection or array
	/// </summary>
	[Flags]
    public enum CollectionAccessType
    {
		/// <summary>
		/// No action with collection or array
		/// </summary>
	    None	= 0,
		/// <summary>
		/// Reading members of collection or array
		/// </summary>
		Read	= 1,
		/// <summary>
		/// Modification of collection content. Content of collection can be changed, but collection itself will be the same instance
		/// </summary>
		ModifyExistingContent = 2,
		/// <summary>
		/// Modification of collection content including its initialization. New collection can be assigned, so instance of collection can be different
		/// </summary>
		UpdatedContent = ModifyExistingContent | 4
    }
}

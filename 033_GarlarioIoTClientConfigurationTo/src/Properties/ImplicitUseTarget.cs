using System;

namespace Garlario.IoT.Client.ConfigurationTool.Properties
{
  /// <summary>
  /// Specify what is considered to be used implicitly when marked
  /// with <see cref="MeansImplicitUseAttribute"/> or <see cref="UsedImplicitlyAttribute"/>.
  /// </summary>
  [Flags]
  public enum ImplicitUseTarget
  {
    /// <summary>
    /// Only the entity marked with attribute is considered used.
    /// </summary>
    Default = Itself,
    /// <summary>
    /// The entity marked with attribute is considered used.
    /// </summary>
    Itself = 1,
    /// <summary>
    /// Members of entity marked with attribute are considered used.
    /// </summary>
    Members = 2,
    /// <summary>
    /// Entity marked with attribute and all its members considered used.
    /// </summary>
    WithMembers = Itself | Members
  }
}

/*
 * Defines the property kinds the property updater protocol can carry, and Alias, with value 0, is
 * the only one declared.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Garlario.IoT.Client.PropertyUpdater.Proto {

  #region Enums
  public enum PropertyType {
    [pbr::OriginalName("Alias")] Alias = 0,
  }

  #endregion

}

#endregion Designer generated code

using System.Xml.Serialization;

using Garlario.UserManagement;

namespace Garlario.TELDARA.Shared.Parameters
{
}

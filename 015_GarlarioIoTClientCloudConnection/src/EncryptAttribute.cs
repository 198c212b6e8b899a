/*
 * Marker attribute with no members, so it carries no data itself.
 */
using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class EncryptAttribute : Attribute
    {
    }
}

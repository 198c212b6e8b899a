/*
 * Property-update payload that overrides only ResourceId, Type, Value and LastUpdatedOn, so the
 * other members keep their base behavior.
 */
using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class InternalMessagePropertyUpdatePayload : InternalMessagePayloadBase
    {
        public override string UniqueClassName => "InternalMessagePropertyUpdatePayload";
        public override string ResourceId { get; set; }
        public override string Type { get; set; }
        public override string Value { get; set; }
        public override DateTime LastUpdatedOn { get; set; }
    }
}

namespace Garlario.IoT.Client.Parser.GenericParser;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
public enum FlushMode
{

    /// <remarks/>
    NormalReset,

    /// <remarks/>
    NonAggregated,

    /// <remarks/>
    NonAggregatedWithoutReset,

    /// <remarks/>
    Aggregated,

    /// <remarks/>
    All,

    IoTHubOnly
}

namespace Garlario.IoT.Client.Parser.GenericParser;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
public enum PropertyMode
{

    /// <remarks/>
    NormalWithReset,
    
    /// <remarks/>
    Normal,
    
    /// <remarks/>
    Aggregated,

    /// <remarks/>
    Monthly,
    
    ///<remarks/>
    IoTHubOnly,

    /// <remarks/>
    Internal,

    /// <remarks/>
    InternalAggregated
}

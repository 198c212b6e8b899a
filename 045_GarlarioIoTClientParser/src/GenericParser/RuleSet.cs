namespace Garlario.IoT.Client.Parser.GenericParser {
    using System.Xml.Serialization;

    // The rule-set model beside the generated Rule, OneOf, RegexCount, ... in ParserConfiguration.cs:
    // rule sets are read from the data store (RuleSet folder) by the XmlSerializer. Derived types
    // are given by xsi:type.

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    [XmlRootAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd", IsNullable=false)]
    public class RuleSet {
        /// <summary>
        /// Each definition is a Property element directly under RuleSet, with no wrapper element.
        /// The same holds for Rule.
        /// </summary>
        [XmlElementAttribute("Property")]
        public PropertyDefinition[] Property { get; set; }

        [XmlElementAttribute("Rule")]
        public Rule[] Rule { get; set; }

        [XmlAttributeAttribute()]
        public string Name { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class PropertyDefinition {
        /// <summary>
        /// A missing attribute leaves the property null.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <summary>
        /// Type here is not System.Type, because System is not imported. It resolves to a type of
        /// this namespace or an enclosing one.
        /// </summary>
        [XmlAttributeAttribute()]
        public Type Type { get; set; }

        [XmlAttributeAttribute()]
        public string Default { get; set; }

        /// <summary>
        /// A missing attribute leaves the enum's default value. Text that names no member makes
        /// deserialization fail.
        /// </summary>
        [XmlAttributeAttribute()]
        public PropertyMode Mode { get; set; }
    }

    /// <remarks/>
    [XmlIncludeAttribute(typeof(Capture))]
    [XmlIncludeAttribute(typeof(Regex))]
    [XmlIncludeAttribute(typeof(RegexCount))]
    [XmlIncludeAttribute(typeof(OneOf))]
    [XmlIncludeAttribute(typeof(EndsWith))]
    [XmlIncludeAttribute(typeof(Contains))]
    [XmlIncludeAttribute(typeof(ExactMatch))]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public abstract class Pattern {
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Capture : Pattern {
        [XmlAttributeAttribute()]
        public string StoreAs { get; set; }
    }

    /// <remarks/>
    [XmlIncludeAttribute(typeof(RegexCount))]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Regex : Pattern {
        /// <summary>
        /// In the XML the attribute is named Pattern, and renaming the property does not change
        /// that.
        /// </summary>
        [XmlAttributeAttribute("Pattern")]
        public string Pattern1 { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class DataPattern {
        /// <summary>
        /// Pattern is abstract, so the element needs an xsi:type naming one of the types listed in
        /// XmlInclude on Pattern. A subclass not listed there cannot be read.
        /// </summary>
        public Pattern Pattern { get; set; }

        [XmlAttributeAttribute()]
        public string Key { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Assertion {
        /// <summary>
        /// Expected and Actual are each one element whose concrete type comes from xsi:type, since
        /// Expression is abstract.
        /// </summary>
        public Expression Expected { get; set; }

        public Expression Actual { get; set; }

        [XmlAttributeAttribute()]
        public Comparison Mode { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class RuleReference {
        [XmlAttributeAttribute()]
        public string RuleName { get; set; }
    }

    /// <remarks/>
    [XmlIncludeAttribute(typeof(InternalAggregatedResetter))]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class PropertySetter {
        public Expression Name { get; set; }

        public Expression Value { get; set; }

        public Expression Key { get; set; }

        [XmlAttributeAttribute()]
        public string Property { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class InternalAggregatedResetter : PropertySetter {
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Flush {
        public Expression Timestamp { get; set; }

        [XmlAttributeAttribute()]
        public FlushMode PropertiesToFlush { get; set; }
    }

    /// <remarks/>
    [XmlIncludeAttribute(typeof(Conditional))]
    [XmlIncludeAttribute(typeof(OperatorExpression))]
    [XmlIncludeAttribute(typeof(Add))]
    [XmlIncludeAttribute(typeof(Subtract))]
    [XmlIncludeAttribute(typeof(Multiply))]
    [XmlIncludeAttribute(typeof(Concatenation))]
    [XmlIncludeAttribute(typeof(Long))]
    [XmlIncludeAttribute(typeof(Reference))]
    [XmlIncludeAttribute(typeof(String))]
    [XmlIncludeAttribute(typeof(Guid))]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public abstract class Expression {
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Conditional : Expression {
        public Expression Left { get; set; }

        public Expression Right { get; set; }

        public Expression True { get; set; }

        public Expression False { get; set; }

        [XmlAttributeAttribute()]
        public Comparison Compare { get; set; }
    }

    /// <remarks/>
    [XmlIncludeAttribute(typeof(Add))]
    [XmlIncludeAttribute(typeof(Subtract))]
    [XmlIncludeAttribute(typeof(Multiply))]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public abstract class OperatorExpression : Expression {
        /// <summary>
        /// Each argument is a repeated Argument element with no wrapper. A new Expression subclass
        /// needs an XmlInclude on Expression before it can appear here.
        /// </summary>
        [XmlElementAttribute("Argument")]
        public Expression[] Argument { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Add : OperatorExpression {
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Subtract : OperatorExpression {
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Multiply : OperatorExpression {
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Concatenation : Expression {
        [XmlElementAttribute("Argument")]
        public Expression[] Argument { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Long : Expression {
        /// <summary>
        /// The text is read as xs:long. A value that is not a 64-bit integer makes deserialization
        /// fail.
        /// </summary>
        [XmlAttributeAttribute()]
        public long Value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Reference : Expression {
        public Expression AggregatedKey { get; set; }

        [XmlAttributeAttribute()]
        public string Key { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class String : Expression {
        /// <summary>
        /// The classes String and Guid hide System.String and System.Guid inside this namespace.
        /// The string keyword still means System.String.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Guid : Expression {
    }
}

namespace Garlario.IoT.Client.Parser.GenericParser {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class RegexCount : Regex {
        
        private string storeAsField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StoreAs {
            get {
                return this.storeAsField;
            }
            set {
                this.storeAsField = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class OneOf : Pattern {
        
        private Pattern[] alternativeField;
        
        [System.Xml.Serialization.XmlElementAttribute("Alternative")]
        public Pattern[] Alternative {
            get {
                return this.alternativeField;
            }
            set {
                this.alternativeField = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class EndsWith : Pattern {
        
        private string checkField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Check {
            get {
                return this.checkField;
            }
            set {
                this.checkField = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Contains : Pattern {
        
        private string checkField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Check {
            get {
                return this.checkField;
            }
            set {
                this.checkField = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class ExactMatch : Pattern {
        
        private string checkField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Check {
            get {
                return this.checkField;
            }
            set {
                this.checkField = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Parameter {
        
        private string storeAsField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string StoreAs {
            get {
                return this.storeAsField;
            }
            set {
                this.storeAsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd")]
    public class Rule {
        
        private Parameter[] parameterField;
        
        private Pattern[] channelField;
        
        private Pattern[] messageField;
        
        private DataPattern[] dataField;
        
        private Assertion[] assertField;
        
        private Rule[] rule1Field;
        
        private RuleReference[] activateRuleField;
        
        private RuleReference[] deactivateRuleField;
        
        private PropertySetter[] setField;
        
        private Flush flushField;
        
        private string nameField;
        
        private bool isActiveField;
        
        public Rule() {
            this.isActiveField = true;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public Parameter[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Channel")]
        public Pattern[] Channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Message")]
        public Pattern[] Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Data")]
        public DataPattern[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Assert")]
        public Assertion[] Assert {
            get {
                return this.assertField;
            }
            set {
                this.assertField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Rule")]
        public Rule[] Rule1 {
            get {
                return this.rule1Field;
            }
            set {
                this.rule1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ActivateRule")]
        public RuleReference[] ActivateRule {
            get {
                return this.activateRuleField;
            }
            set {
                this.activateRuleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DeactivateRule")]
        public RuleReference[] DeactivateRule {
            get {
                return this.deactivateRuleField;
            }
            set {
                this.deactivateRuleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Set")]
        public PropertySetter[] Set {
            get {
                return this.setField;
            }
            set {
                this.setField = value;
            }
        }
        
        public Flush Flush {
            get {
                return this.flushField;
            }
            set {
                this.flushField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IsActive {
            get {
                return this.isActiveField;
            }
            set {
                this.isActiveField = value;
            }
        }
    }
}

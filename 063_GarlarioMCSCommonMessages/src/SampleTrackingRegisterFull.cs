using System;
using System.Collections.Generic;

using Garlario.MCS.Messages.Standard;

using System.Xml;

using Garlario.MCS.Misc;
using System.Globalization;

namespace Garlario.MCS.CommonMessages
{
    /// <summary>
    /// Describes the message used to inform the sample tracking process.
    /// </summary>
    public class SampleTrackingRegisterFull : Message
    {
        private string _labwareName;
        private string _labwareId;
        private string _labwareType;
        private int _rows;
        private int _columns;
        private List<Sample> _samples;

        private string _unitData;

        /// <summary>
        /// Initializes a new instance of the SampleTrackingRegisterFull class from a given XML message.
        /// </summary>
        /// <param name="inMsg">
        /// The XML message the instance is to be initialized from.
        /// </param>
        public SampleTrackingRegisterFull(string inMsg)
            : base(inMsg)
        {
        }


        /// <summary>
        /// Constructs a message object from the supplied values.
        /// </summary>
        /// <param name="samples">
        /// A list containing the sample objects of the labware.
        /// </param>
        /// <param name="labwareId">
        /// The id used to identify this labware.
        /// </param>
        /// <param name="labwareName">
        /// The name of the labware.
        /// </param>
        /// <param name="labwareType">
        /// The type of the labware as defined in Labware.ini (&lt;LWType&gt;).
        /// </param>
        /// <param name="cols">
        /// The cols amount of the labware.
        /// </param>
        /// <param name="rows">
        /// The rows amount of the labware.
        /// </param>
        /// <param name="unitData">
        /// The unit of the sample concentrations.
        /// </param>
        public SampleTrackingRegisterFull(List<Sample> samples, string labwareId, string labwareName, string labwareType, int cols, int rows, string unitData)
        {
            // The list is stored, not copied, so later changes by the caller appear in the
            // serialised message. It must not be null when ToXml runs.
            this._samples = samples;
            this._labwareId = labwareId;
            this._labwareName = labwareName;
            this._labwareType = labwareType;
            this._columns = cols;
            this._rows = rows;
            this._unitData = unitData;
        }

       /// <summary>
       /// Builds the header this message writes itself. Child order is system, device, time, then
       /// MsgID when enabled. The job attribute is left out for an empty job.
       /// </summary>
       protected XmlElement GetHeaderWithJob(XmlElement dataElement, string job, string device)
        {
            XmlElement e_header = dataElement.OwnerDocument.CreateElement("header");
            XmlElement header_tag_system = dataElement.OwnerDocument.CreateElement("system");
            XmlElement header_tag_time = dataElement.OwnerDocument.CreateElement("time");
            XmlElement header_tag_device = dataElement.OwnerDocument.CreateElement("device");

            // set values for the tags
            header_tag_system.InnerText = System.Environment.MachineName;
            // The time is taken when the message is serialised, not when the object is
            // constructed.
            header_tag_time.InnerText = Timestamp.Make(System.DateTime.Now);
            header_tag_device.InnerText = device;

            // append the header tags to the header tag
            if (job != string.Empty)
            {
                e_header.SetAttribute("job", job);
            }

            e_header.AppendChild(header_tag_system);
            e_header.AppendChild(header_tag_device);
            e_header.AppendChild(header_tag_time);

            // MsgID is appended last and only when the base class enables it.
            if (this.MsgIDEnabled)
            {
                XmlElement header_tag_msgid = dataElement.OwnerDocument.CreateElement("MsgID");
                header_tag_msgid.InnerText = this.MsgID.ToString();
                e_header.AppendChild(header_tag_msgid);
            }

            return e_header;
        }

        protected override Message GetInstance(string inMsg)
        {
            return new SampleTrackingRegisterFull(inMsg);
        }

        /// <summary>
        /// Returns the name of this message.
        /// </summary>
        /// <remarks>
        /// Used to construct the message.
        /// </remarks>
        protected override string MsgName
        {
            get { return "SampleTrackingInformation"; }
        } // MsgName

        /// <summary>
        /// Called before serialisation. Provides the message the opportunity to create e.g. child elements.
        /// </summary>
        /// <param name="dataElement">
        /// The XML element to which new child elements can be added.
        /// </param>
        protected override void ToXml(XmlElement dataElement)
        {
            // Two headers are written. The outer one carries job "RegisterLabware", and the one
            // inside the request carries job "registerfull".
            dataElement.AppendChild(this.GetHeaderWithJob(dataElement, "RegisterLabware", Interface.Instance.MyDevice.Name));
            XmlElement registerFullRequest = dataElement.OwnerDocument.CreateElement("request");
            registerFullRequest.AppendChild(this.GetHeaderWithJob(dataElement, "registerfull", Interface.Instance.MyDevice.Name));
            XmlElement labware = dataElement.OwnerDocument.CreateElement("labware");
            XmlElement labwareIdElement = dataElement.OwnerDocument.CreateElement("labwareid");
            XmlElement labwarename = dataElement.OwnerDocument.CreateElement("labwarename");
            labwarename.InnerText = this._labwareName;
            XmlElement barcodeElement = dataElement.OwnerDocument.CreateElement("barcode");
            barcodeElement.InnerText = this._labwareId;
            XmlElement containercount = dataElement.OwnerDocument.CreateElement("containercount");
            // The count is the number of samples supplied, not rows times columns. A partly filled
            // plate reports only its filled wells.
            containercount.InnerText = this._samples.Count.ToString();
            XmlElement labwaretype = dataElement.OwnerDocument.CreateElement("labwaretype");
            labwaretype.InnerText = this._labwareType;
            XmlElement sizex = dataElement.OwnerDocument.CreateElement("sizex");
            sizex.InnerText = this._columns.ToString();
            XmlElement sizey = dataElement.OwnerDocument.CreateElement("sizey");
            sizey.InnerText = this._rows.ToString();
            // The "labwareid" element wraps both the name and the "barcode" element holding the
            // labware id.
            labwareIdElement.AppendChild(labwarename);
            labwareIdElement.AppendChild(barcodeElement);
            labware.AppendChild(labwareIdElement);
            labware.AppendChild(containercount);
            labware.AppendChild(labwaretype);
            labware.AppendChild(sizex);
            labware.AppendChild(sizey);
            foreach (Sample currentSample in this._samples)
            {
                XmlElement container = dataElement.OwnerDocument.CreateElement("container");
                XmlElement sample = dataElement.OwnerDocument.CreateElement("sample");
                XmlElement sampleAlias = dataElement.OwnerDocument.CreateElement("alias");
                // Without an alias, one is built from the labware id and the padded position. For
                // example, id "P1" and position "A001" give "P1_A001".
                if (String.IsNullOrEmpty(currentSample.SampleAlias))
                {
                    sampleAlias.InnerText = this._labwareId + "_" + currentSample.Position;
                }
                else
                {
                    sampleAlias.InnerText = currentSample.SampleAlias;
                }
                XmlElement volume = dataElement.OwnerDocument.CreateElement("volume");
                // Invariant culture keeps a dot as the decimal separator whatever the machine
                // locale, so 12.5 is written as "12.5".
                volume.InnerText = currentSample.Volume.ToString(NumberFormatInfo.InvariantInfo);
                // The five user-defined elements are always written empty.
                XmlElement userdefValue1 = dataElement.OwnerDocument.CreateElement("userdefValue1");
                XmlElement userdefValue2 = dataElement.OwnerDocument.CreateElement("userdefValue2");
                XmlElement userdefValue3 = dataElement.OwnerDocument.CreateElement("userdefValue3");
                XmlElement userdefValue4 = dataElement.OwnerDocument.CreateElement("userdefValue4");
                XmlElement userdefValue5 = dataElement.OwnerDocument.CreateElement("userdefValue5");
                XmlElement concentration = dataElement.OwnerDocument.CreateElement("concentration");
                concentration.InnerText = currentSample.Concentration.ToString(NumberFormatInfo.InvariantInfo);
                XmlElement concentrationUnit = dataElement.OwnerDocument.CreateElement("concentrationUnit");
                concentrationUnit.InnerText = this._unitData;
                XmlElement position = dataElement.OwnerDocument.CreateElement("position");
                position.InnerText = currentSample.Position;
                XmlElement sampleid = null;
                // The sample barcode element is omitted entirely when SampleId is null or empty,
                // rather than written empty.
                if (!String.IsNullOrEmpty(currentSample.SampleId))
                {
                    sampleid = dataElement.OwnerDocument.CreateElement("barcode");
                    sampleid.InnerText = currentSample.SampleId;
                }
                sample.AppendChild(sampleAlias);
                sample.AppendChild(volume);
                sample.AppendChild(userdefValue1);
                sample.AppendChild(userdefValue2);
                sample.AppendChild(userdefValue3);
                sample.AppendChild(userdefValue4);
                sample.AppendChild(userdefValue5);
                sample.AppendChild(concentration);
                sample.AppendChild(concentrationUnit);
                container.AppendChild(sample);
                container.AppendChild(position);
                if (sampleid != null)
                {
                    container.AppendChild(sampleid);
                }
                labware.AppendChild(container);
            }
            registerFullRequest.AppendChild(labware);
            dataElement.AppendChild(registerFullRequest);
        } // ToXml (XmlElement)

        /// <summary>
        /// Returns the filename of the XML schema for this message.
        /// </summary>
        protected override string SchemaName
        {
            get
            {
                // Derives the schema file name from MsgName, giving
                // "SampleTrackingInformation.xsd".
                return MsgName + ".xsd";
            }
        } // SchemaName

        /// <summary>
        /// Returns false to avoid creation of a default header section.
        /// </summary>
        protected override bool HeaderNeeded
        {
            // False, because ToXml writes its own headers through GetHeaderWithJob.
            get { return false; }
        }
    } // SampleTrackingRegisterFull
} // Garlario.MCS.CommonMessages

using System;
using System.Xml;
using System.Xml.Serialization;

using Garlario.TELDARA.Global;
using System.Runtime.CompilerServices;

namespace Garlario.TELDARA.Shared.Parameters
{
  [SerializableAttribute]
  public class Labware : WtItemBase
  {
    #region Persistance file related constants
    public const string XMLTAG_LABWARE = "Labware";

    public const string XMLTAG_NAME = "Name";
    public const string XMLTAG_TYPE = "Type";
    public const string XMLTAG_INFO = "Info";
    public const string XMLTAG_LINK = "Link";
    #endregion persistance file related constants

    #region GetlistItems related constants
    public const string XMLTAG_NUMBEROFWELLS = "NumberOfWells";
    public const string XMLTAG_NUMBEROFWELLSX = "NumberOfWellsX";
    public const string XMLTAG_NUMBEROFWELLSY = "NumberOfWellsY";

    public const string XMLTAG_GRID = "Grid";
    public const string XMLTAG_SITE = "Site";
    #endregion GetListItems related constants

    /// <summary>
    /// Well counts stay 0 unless read from the worktable response XML.
    /// </summary>
    private uint _numberOfWells = 0;
    private uint _numberOfWellsInXDirection = 0;
    private uint _numberOfWellsInYDirection = 0;
    private Carrier _parentCarrier = null;

    /// <summary>
    /// Constructor (used internally)
    /// </summary>
    /// <param name="name">Virtual positional name in Worktab.gemf with filename extension, e.g. 'Sample01.dbl'</param>
    /// <param name="typeOfItem">Labware type, e.g. '200_Nunc_Reagenzienreservoir'</param>
    /// <param name="additionalInfo">Info string set in method objects for any labware</param>
    public Labware(string name, string typeOfItem, string additionalInfo, int grid, int site, Carrier parent)
      : base(name, typeOfItem, additionalInfo, grid, site)
    {
      // Parent may be null; the persistence reader always passes null.
      _parentCarrier = parent;
    }

    /// <summary>
    /// Constructor (used internally)
    /// </summary>
    /// <param name="name">Virtual positional name in Worktab.gemf with filename extension, e.g. 'Sample01.dbl'</param>
    /// <param name="typeOfItem">Labware type, e.g. '200_Nunc_Reagenzienreservoir'</param>
    /// <param name="additionalInfo">Info string set in method objects for any labware</param>
    public Labware(string name, string typeOfItem, string additionalInfo, int site, Carrier parent)
      : this(name, typeOfItem, additionalInfo, -1, site, parent)
    {
    }

    /// <summary>
    /// Gets/sets the number of wells
    /// </summary>
    public uint NumberOfWells
    {
      get { return _numberOfWells; }
      set { _numberOfWells = value; }
    }
    /// <summary>
    /// Gets/sets the number of wells in x direction
    /// </summary>
    public uint NumberOfWellsInXDirection
    {
      get { return _numberOfWellsInXDirection; }
      set { _numberOfWellsInXDirection = value; }
    }
    /// <summary>
    /// Gets/sets the number of wells in Y direction
    /// </summary>
    public uint NumberOfWellsInYDirection
    {
      get { return _numberOfWellsInYDirection; }
      set { _numberOfWellsInYDirection = value; }
    }
    /// <summary>
    /// Gets/sets the containing carrier of the labware (null is allowed)
    /// </summary>
    public Carrier ParentCarrier
    {
      get { return _parentCarrier; }
      set { _parentCarrier = value; }
    }

    /// <summary>
    /// Creates an XML object well formatted and ready to be persisted later via StateConfiguration.xml.
    /// Object's data other than ItemName, ItemType, Grid and Site are skipped
    /// </summary>
    /// <param name="labw">Source object</param>
    /// <param name="xmldoc">XML document node to be used for node creation</param>
    /// <returns>XmlElement for document in memory</returns>
    public static XmlElement CreateXmlNodeForPersistance(Labware labw, XmlDocument xmldoc)
    {
      // Only name, type, grid and site are written; info, well counts and parent carrier are lost.
      XmlElement basicNode = xmldoc.CreateElement(XMLTAG_LABWARE);

      XmlElement aux = xmldoc.CreateElement(XMLTAG_NAME);
      aux.InnerText = labw.ItemName;
      basicNode.AppendChild(aux);
      aux = xmldoc.CreateElement(XMLTAG_TYPE);
      aux.InnerText = labw.ItemType;
      basicNode.AppendChild(aux);
      aux = xmldoc.CreateElement(XMLTAG_GRID);
      aux.InnerText = labw.Grid.ToString();
      basicNode.AppendChild(aux);
      aux = xmldoc.CreateElement(XMLTAG_SITE);
      // Negative sites, including the unassigned -1, are rejected only when writing, not when
      // constructing.
      if (labw.Site < 0)
        throw new ArgumentOutOfRangeException("Labware " + labw.ItemName + " must NOT have a negative Site value.");
      aux.InnerText = labw.Site.ToString();
      basicNode.AppendChild(aux);
      return basicNode;
    }

    /// <summary>
    /// Creates an Labware instance from a persistance.xml file.
    /// </summary>
    /// <param name="rootNode">XmlNode of current Labware (outer XmlNode)</param>
    /// <returns>Labware instance</returns>
    public static Labware GetInstanceFromPersistanceXmlNode(XmlNode rootNode)
    {
      string type = rootNode.SelectSingleNode(XMLTAG_TYPE).InnerText;
      string name = rootNode.SelectSingleNode(XMLTAG_NAME).InnerText;
      int grid = Convert.ToInt32(rootNode.SelectSingleNode(XMLTAG_GRID).InnerText);
      int site = Convert.ToInt32(rootNode.SelectSingleNode(XMLTAG_SITE).InnerText);
      // Info comes back empty and parent null; the caller must attach the labware to a carrier.
      Labware ret = new Labware(name, type, string.Empty, grid, site, null);
      return ret;
    }

    /// <summary>
    /// Returns a Labware instance from an XML fragment (mostly from worktable response XML).
    /// </summary>
    /// <param name="parent">Carrier which the labware item is located in</param>
    /// <param name="actualGrid">The grid which this labware is to be located on</param>
    /// <param name="actualSite">The site which this labware is to be located at</param>
    /// <param name="xmlFragment">XML fragment</param>
    /// <returns>Returns a filled Labware instance</returns>
    public static Labware GetInstanceFromXml(Carrier parent, int actualGrid, int actualSite, string xmlFragment)
    {
      string name, type, additionalInfo;

      XmlDocument recentConfigFile = new XmlDocument();
      recentConfigFile.LoadXml(xmlFragment);
      XmlElement root = recentConfigFile.DocumentElement;

      name = root.SelectSingleNode(XMLTAG_NAME).InnerText;                               //      <Name>1</Name>
      type = root.SelectSingleNode(XMLTAG_TYPE).InnerText;                               //     <Type>200_Nunc_Reagenzienreservoir</Type>
      // An empty type becomes "UNKNOWN", and an empty name then takes the type, so the base
      // constructor's non-empty name check is never hit by empty text.
      if (type.Length == 0)
        type = "UNKNOWN";
      if (name.Length == 0)
        name = type;
      // A missing Info element throws, even though an empty one is allowed.
      additionalInfo = root.SelectSingleNode(XMLTAG_INFO).InnerText;    //      <Info/>

      // Grid and site come from the caller, not from the fragment.
      Labware ret = new Labware(name, type, additionalInfo, actualGrid, actualSite, parent);

      // Well counts are required; a missing element or non-numeric text throws.
      string strValue = root.SelectSingleNode(XMLTAG_NUMBEROFWELLS).InnerText;
      ret.NumberOfWells = Convert.ToUInt32(strValue);
      strValue = root.SelectSingleNode(XMLTAG_NUMBEROFWELLSX).InnerText;
      ret.NumberOfWellsInXDirection = Convert.ToUInt32(strValue);
      strValue = root.SelectSingleNode(XMLTAG_NUMBEROFWELLSY).InnerText;
      ret.NumberOfWellsInYDirection = Convert.ToUInt32(strValue);

      return ret;
    }
  }
}
// namespace Garlario.TELDARA.Shared.Parameters

using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

using Garlario.TELDARA.Global;
using System.Runtime.CompilerServices;

namespace Garlario.TELDARA.Shared.Parameters
{
  #region Carrier
  /// <summary>
  /// Data structure holding data about carriers available on the worktable (e.g. ETCxx, FCA, MTP)
  /// </summary>
  [SerializableAttribute]
  public class Carrier : WtItemBase
  {
    #region Persistance file related constants
    public const string XMLTAG_CARRIER = "Carrier";

    public const string XMLTAG_NAME = "Name";
    public const string XMLTAG_INFO = "Info";

    public const string XMLTAG_SITES = "Sites";

    public const string XMLTAG_DIMENSION = "Dimension";
    public const string XMLTAG_X = "X";
    public const string XMLTAG_REFOFFSET_X = "RefOffsetX";
    public const string XMLTAG_Y = "Y";
    public const string XMLTAG_REFOFFSET_Y = "RefOffsetY";
    public const string XMLTAG_Z = "Z";

    public const string XMLTAG_CARRIERSIZE = "CarrierSize";
    public const string XMLTAG_SITESIZES = "SiteSizes";
    public const string XMLTAG_SITESIZES_SITE = "Site";
    public const string XMLTAG_XSIZE = "XSize";
    public const string XMLTAG_YSIZE = "YSize";
    public const string XMLTAG_XOFFSET = "XOffset";
    public const string XMLTAG_YOFFSET = "YOffset";
    public const string XMLTAG_ZOFFSET = "ZOffset";

    public const string XMLATTR_INDEX = "index";
    #endregion persistance file related constants

    #region GetlistItems related constants
    public const string XMLTAG_GRID = "Grid";
    public const string XMLTAG_TYPE = "Type";
    #endregion GetListItems related constants

    private List<Labware> _labwareList = new List<Labware>();
    private uint _numSites = 0;
    private uint _xDimension = 0;
    private uint _yDimension = 0;
    private uint _zDimension = 0;
    private uint _sizeX = 0;
    private uint _sizeY = 0;
    private int _xOffset = 0;
    private int _yOffset = 0;
    /// <summary>
    /// Keys are 1-based site numbers; the XML stores them 0-based, see the read and write methods.
    /// </summary>
    private Dictionary<uint, Dimension> _siteDimensions = new Dictionary<uint, Dimension>();


    /// <summary>
    /// Constructor (used internally)
    /// </summary>
    /// <param name="typeOfItem">Carrier type, e.g. 'MTP250' or 'ETC50'</param>
    /// <param name="additionalInfo">Info string set in method objects for any carriers</param>
    /// <param name="grid">Carrier's position on the worktable</param>
    public Carrier(string typeOfItem, string additionalInfo, int grid)
      : base(typeOfItem, typeOfItem, additionalInfo, grid, -1)
    {
    }

    /// <summary>
    /// Constructor 
    /// </summary>
    /// <param name="typeOfCarrier">Carrier type, e.g. 'MTP250' or 'ETC50'</param>
    /// <param name="additionalInfo">Info string set in method objects for any carriers</param>
    /// <param name="grid">Carrier's position on the worktable</param>
    /// <param name="children">Labware objects inside the carrier</param>
    public Carrier(string typeOfCarrier, string additionalInfo, int grid, List<Labware> children)
      : this(typeOfCarrier, additionalInfo, grid)
    {
      if (children == null)
      {
        throw new ArgumentNullException("Parameter 'children' must not be null.");
      }
      foreach (Labware lab in children)
      {
        // Each labware adopts the carrier's grid, overriding whatever grid it carried before.
        lab.Grid = _grid;
        _labwareList.Add(lab);
      }
      // Labware is kept ordered by site; List.Sort is unstable, so labware with equal sites may be
      // reordered.
      _labwareList.Sort(delegate(Labware l1, Labware l2)
      { return l1.Site.CompareTo(l2.Site); }
      );
    }

    /// <summary>
    /// Constructor 
    /// </summary>
    /// <param name="typeOfCarrier">Carrier type, e.g. 'MTP250' or 'ETC50'</param>
    /// <param name="additionalInfo">Info string set in method objects for any carriers</param>
    /// <param name="grid">Carrier's position on the worktable</param>
    /// <param name="numberOfSites">Number of sites supported by the carrier</param>
    public Carrier(string typeOfCarrier, string additionalInfo, int grid, uint numberOfSites)
      : this(typeOfCarrier, additionalInfo, grid)
    {
      _numSites = numberOfSites;
    }

    /// <summary>
    /// Sorts the given list by grid, labwares per carrier are sorted by site
    /// </summary>
    /// <param name="toSort">List of carriers to be sorted</param>
    public static void SortList(List<Carrier> toSort)
    {
      // Sorts in place by grid, then sorts each carrier's labware by site; a null list throws.
      toSort.Sort(delegate(Carrier c1, Carrier c2)
      { return c1.Grid.CompareTo(c2.Grid); }
      );
      foreach (Carrier crr in toSort)
      { // sort labwares of each carrier by site AKA number
        crr.LabwareList.Sort(delegate(Labware l1, Labware l2)
        { return l1.Site.CompareTo(l2.Site); }
        );
      }
    }

    /// <summary>
    /// Returns a list of labware items inside the carrier, or an empty list if no labware item found for the carrier
    /// </summary>
    public List<Labware> LabwareList
    {
      get { return _labwareList; }
    }

    /// <summary>
    /// Sets/gets number of sites supported by the carrier
    /// </summary>
    public uint NumberOfSites
    {
      get { return _numSites; }
      set { _numSites = value; }
    }
    /// <summary>
    /// Sets/gets the carrier's dimension in X direction
    /// </summary>
    public uint XDimension
    {
      get { return _xDimension; }
      set { _xDimension = value; }
    }
    /// <summary>
    /// Sets/gets the carrier's dimension in Y direction
    /// </summary>
    public uint YDimension
    {
      get { return _yDimension; }
      set { _yDimension = value; }
    }
    /// <summary>
    /// Sets/gets the carrier's dimension in Z direction
    /// </summary>
    public uint ZDimension
    {
      get { return _zDimension; }
      set { _zDimension = value; }
    }

    /// <summary>
    /// Sets/gets the carrier's external/real dimension in X direction
    /// </summary>
    public uint SizeX
    {
      get { return _sizeX; }
      set { _sizeX = value; }
    }
    /// <summary>
    /// Sets/gets the carrier's external/real dimension in Y direction
    /// </summary>
    public uint SizeY
    {
      get { return _sizeY; }
      set { _sizeY = value; }
    }
    /// <summary>
    /// Sets/gets the carrier's offset in X direction
    /// </summary>
    public int XOffset
    {
      get { return _xOffset; }
      set { _xOffset = value; }
    }
    /// <summary>
    /// Sets/gets the carrier's offset in Y direction
    /// </summary>
    public int YOffset
    {
      get { return _yOffset; }
      set { _yOffset = value; }
    }
    /// <summary>
    /// Sets/gets the carrier's dimension for each site
    /// </summary>
    public Dictionary<uint, Dimension> SiteDimensions
    {
      get { return _siteDimensions; }
      // Setter replaces the whole dictionary; a null value makes the XML writer below throw.
      set { _siteDimensions = value; }
    }

    /// <summary>
    /// Creates an XML object well formatted and ready to be persisted later in WorktableConfiguration.xml.
    /// Source must not be null. Most of the data of the carrier parameter is not used here!
    /// </summary>
    /// <param name="carrier">Source carrier object</param>
    /// <param name="xmldoc">XML document node to be used for node creation</param>
    /// <returns>XmlElement for document in memory</returns>
    public static XmlElement CreateXmlNodeForPersistance(Carrier carrier, XmlDocument xmldoc)
    {
      // Only type, grid, site count, carrier size, reference offsets and per-site sizes are
      // written; dimensions, info and labware are not.
      XmlElement elementCarr = xmldoc.CreateElement(XMLTAG_CARRIER);

      XmlElement element = xmldoc.CreateElement(XMLTAG_TYPE);
      element.InnerText = carrier.ItemType;
      elementCarr.AppendChild(element);

      element = xmldoc.CreateElement(XMLTAG_GRID);
      element.InnerText = carrier.Grid.ToString();
      elementCarr.AppendChild(element);

      element = xmldoc.CreateElement(XMLTAG_SITES);
      element.InnerText = carrier.NumberOfSites.ToString();
      elementCarr.AppendChild(element);

      element = xmldoc.CreateElement(XMLTAG_CARRIERSIZE);
      XmlElement elementItem = xmldoc.CreateElement(XMLTAG_X);
      elementItem.InnerText = carrier.SizeX.ToString();
      element.AppendChild(elementItem);
      elementItem = xmldoc.CreateElement(XMLTAG_REFOFFSET_X);
      elementItem.InnerText = carrier.XOffset.ToString();
      element.AppendChild(elementItem);
      elementItem = xmldoc.CreateElement(XMLTAG_Y);
      elementItem.InnerText = carrier.SizeY.ToString();
      element.AppendChild(elementItem);
      elementItem = xmldoc.CreateElement(XMLTAG_REFOFFSET_Y);
      elementItem.InnerText = carrier.YOffset.ToString();
      element.AppendChild(elementItem);
      elementCarr.AppendChild(element);


      XmlElement elementSites = xmldoc.CreateElement(XMLTAG_SITESIZES);
      foreach (KeyValuePair<uint, Dimension> kvp in carrier.SiteDimensions)
      {
        // Converts the 1-based dictionary key to the 0-based index in the file, e.g. site 1 is
        // written as index="0"; a key of 0 wraps to 4294967295 in uint arithmetic.
        uint siteNumberInXmlOutput = kvp.Key - 1;
        WtItemBase.Dimension dimension = kvp.Value;

        elementItem = xmldoc.CreateElement(XMLTAG_SITESIZES_SITE);
        XmlAttribute attr = xmldoc.CreateAttribute(XMLATTR_INDEX);
        attr.Value = siteNumberInXmlOutput.ToString();
        elementItem.Attributes.Append(attr);

        XmlElement x = xmldoc.CreateElement(XMLTAG_XSIZE);
        x.InnerText = dimension.XSize.ToString();
        elementItem.AppendChild(x);
        x = xmldoc.CreateElement(XMLTAG_XOFFSET);
        x.InnerText = dimension.XOffset.ToString();
        elementItem.AppendChild(x);
        x = xmldoc.CreateElement(XMLTAG_YSIZE);
        x.InnerText = dimension.YSize.ToString();
        elementItem.AppendChild(x);
        x = xmldoc.CreateElement(XMLTAG_YOFFSET);
        x.InnerText = dimension.YOffset.ToString();
        // The Z offset of a site is not written, so it reads back as 0.
        elementItem.AppendChild(x);

        elementSites.AppendChild(elementItem);
      }
      elementCarr.AppendChild(elementSites);

      return elementCarr;
    }


    /// <summary>
    /// Creates an Carrier instance from StateConfiguration's xml.
    /// </summary>
    /// <param name="rootNode">XmlNode of current Carrier (outer XmlNode)</param>
    /// <returns>Carrier instance</returns>
    public static Carrier GetInstanceFromPersistanceXmlNode(XmlNode rootNode)
    {
      // Evaluate values
      string type = rootNode.SelectSingleNode(XMLTAG_TYPE).InnerText;
      // Any missing element makes SelectSingleNode return null and this line throw; non-numeric
      // text makes Convert throw FormatException.
      int grid = Convert.ToInt32(rootNode.SelectSingleNode(XMLTAG_GRID).InnerText);
      uint sites = Convert.ToUInt32(rootNode.SelectSingleNode(XMLTAG_SITES).InnerText);
      // Info is not persisted, so restored carriers always have an empty info string.
      Carrier ret = new Carrier(type, string.Empty, grid, sites);

      string valueStr = rootNode.SelectSingleNode(@"CarrierSize/X").InnerText;
      ret._sizeX = Convert.ToUInt32(valueStr);
      valueStr = rootNode.SelectSingleNode(@"CarrierSize/Y").InnerText;
      ret._sizeY = Convert.ToUInt32(valueStr);
      valueStr = rootNode.SelectSingleNode(@"CarrierSize/RefOffsetX").InnerText;
      ret._xOffset = Convert.ToInt32(valueStr);
      valueStr = rootNode.SelectSingleNode(@"CarrierSize/RefOffsetY").InnerText;
      ret._yOffset = Convert.ToInt32(valueStr);

      XmlNodeList sitesNodes = rootNode.SelectNodes(@"SiteSizes/Site");
      if (sitesNodes != null)
      {
        foreach (XmlNode siteNode in sitesNodes)
        {
          // A Site element without an index attribute throws here.
          XmlAttribute attr = siteNode.Attributes[XMLATTR_INDEX];
          uint indexForDict = Convert.ToUInt32(attr.Value);
          int xOffSet = 0, yOffSet = 0, zOffSet = 0;

          valueStr = siteNode.SelectSingleNode(XMLTAG_XSIZE).InnerText;
          uint xSize = Convert.ToUInt32(valueStr);
          valueStr = siteNode.SelectSingleNode(XMLTAG_YSIZE).InnerText;
          uint ySize = Convert.ToUInt32(valueStr);
          valueStr = siteNode.SelectSingleNode(XMLTAG_XOFFSET).InnerText;
          xOffSet = Convert.ToInt32(valueStr);
          // Y and Z offsets are optional in the file and default to 0; X offset is required.
          if (siteNode.SelectSingleNode(XMLTAG_YOFFSET) != null)
          {
            valueStr = siteNode.SelectSingleNode(XMLTAG_YOFFSET).InnerText;
            yOffSet = Convert.ToInt32(valueStr);
          }
          if (siteNode.SelectSingleNode(XMLTAG_ZOFFSET) != null)
          {
            valueStr = siteNode.SelectSingleNode(XMLTAG_ZOFFSET).InnerText;
            zOffSet = Convert.ToInt32(valueStr);
          }
          Dimension dim = new Dimension(xSize, ySize, xOffSet, yOffSet, zOffSet);
          // Index is shifted back to 1-based; a duplicate index makes Dictionary.Add throw.
          ret._siteDimensions.Add(indexForDict + 1, dim);
        }
      }
      return ret;
    }

    /// <summary>
    /// Returns a Carrier instance from the worktable response XML fragment.
    /// </summary>
    /// <param name="actualGrid">The grid which this carrier is to be located on</param>
    /// <param name="xmlFragment">XML fragment from worktable response XML document</param>
    /// <returns>Returns a filled Carrier instance </returns>
    public static Carrier GetInstanceFromXml(int actualGrid, string xmlFragment)
    {
      // Reads the worktable response format, which has Name, Info and Dimension elements not
      // present in the persistence format.
      XmlDocument recentConfigFile = new XmlDocument();
      recentConfigFile.LoadXml(xmlFragment);
      XmlElement root = recentConfigFile.DocumentElement;

      string carrierName = root.SelectSingleNode(XMLTAG_NAME).InnerText;
      string additionalInfo = root.SelectSingleNode(XMLTAG_INFO).InnerText;
      string sites = root.SelectSingleNode(XMLTAG_SITES).InnerText;
      uint iSites = Convert.ToUInt32(sites);

      XmlNode node = root.SelectSingleNode(XMLTAG_DIMENSION);
      // The carrier is placed at the grid passed in, not at any grid stated in the fragment.
      Carrier ret = new Carrier(carrierName, additionalInfo, actualGrid, iSites);
      string strValue = node.SelectSingleNode(XMLTAG_X).InnerText;
      ret.XDimension = Convert.ToUInt32(strValue);
      strValue = node.SelectSingleNode(XMLTAG_Y).InnerText;
      ret.YDimension = Convert.ToUInt32(strValue);
      strValue = node.SelectSingleNode(XMLTAG_Z).InnerText;
      ret.ZDimension = Convert.ToUInt32(strValue);

      // Reference offsets are not read here and stay 0.
      strValue = root.SelectSingleNode(XMLTAG_CARRIERSIZE + "/" + XMLTAG_X).InnerText;
      ret._sizeX = Convert.ToUInt32(strValue);
      strValue = root.SelectSingleNode(XMLTAG_CARRIERSIZE + "/" + XMLTAG_Y).InnerText;
      ret._sizeY = Convert.ToUInt32(strValue);

      XmlNodeList sitesNodes = root.SelectNodes(XMLTAG_SITESIZES + "/" + XMLTAG_SITESIZES_SITE);
      if (sitesNodes != null)
      {
        foreach (XmlNode siteNode in sitesNodes)
        {
          XmlAttribute attr = siteNode.Attributes[XMLATTR_INDEX];
          uint indexForDict = Convert.ToUInt32(attr.Value);
          int xOffSet = 0, yOffSet = 0, zOffSet = 0;
          strValue = siteNode.SelectSingleNode(XMLTAG_XSIZE).InnerText;
          uint xSize = Convert.ToUInt32(strValue);
          strValue = siteNode.SelectSingleNode(XMLTAG_YSIZE).InnerText;
          uint ySize = Convert.ToUInt32(strValue);
          strValue = siteNode.SelectSingleNode(XMLTAG_XOFFSET).InnerText;
          xOffSet = Convert.ToInt32(strValue);
          if (siteNode.SelectSingleNode(XMLTAG_YOFFSET) != null)
          {
            strValue = siteNode.SelectSingleNode(XMLTAG_YOFFSET).InnerText;
            yOffSet = Convert.ToInt32(strValue);
          }
          if (siteNode.SelectSingleNode(XMLTAG_ZOFFSET) != null)
          {
            strValue = siteNode.SelectSingleNode(XMLTAG_ZOFFSET).InnerText;
            zOffSet = Convert.ToInt32(strValue);
          }
          Dimension dim = new Dimension(xSize, ySize, xOffSet, yOffSet, zOffSet);
          // Same 0-based to 1-based shift as the persistence reader; duplicate indices throw.
          ret._siteDimensions.Add(indexForDict + 1, dim);
        }
      }
      return ret;
    }



  }
  #endregion Carrier
}

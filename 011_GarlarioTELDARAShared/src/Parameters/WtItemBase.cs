/*
 * Base data for items placed on the worktable; Carrier and Labware derive from it, and the nested
 * Dimension class holds one carrier site's sizes and offsets. The constructor sets the name, type,
 * info and position and checks them, while the property setters later accept any value. A grid or
 * site of -1 means "no position": Carrier always passes site -1, and Labware's five-argument
 * constructor passes grid -1 until a Carrier constructor copies its own grid into each child.
 */
using System;
using System.Xml.Serialization;

using Garlario.TELDARA.Global;
using System.Runtime.CompilerServices;

namespace Garlario.TELDARA.Shared.Parameters
{
  [SerializableAttribute]
  public abstract class WtItemBase
  {
    #region Helper classes
    /// <summary>
    /// Info holder for carriers site dimensions
    /// </summary>
    [SerializableAttribute]
    public class Dimension
    {
      /// <summary>
      /// Sizes are unsigned and offsets signed; Carrier parses them with Convert.ToUInt32 and
      /// Convert.ToInt32, so a negative size in the XML throws.
      /// </summary>
      private uint _xSize = 0;
      private uint _ySize = 0;

      #region Offsets
      private int _xOffset = 0;
      private int _yOffset = 0;
      private int _zOffset = 0;
      #endregion Offsets

      public Dimension()
      {
      }
      /// <summary>
      /// Carrier's XML readers call this form and pass 0 for YOffset and ZOffset when those tags
      /// are missing.
      /// </summary>
      public Dimension(uint xSize, uint ySize, int xOffset, int yOffset, int zOffset)
      {
        _xSize = xSize;
        _ySize = ySize;
        _xOffset = xOffset;
        _yOffset = yOffset;
        _zOffset = zOffset;
      }

      /// <summary>
      /// Initializes an instance of the Dimension class.
      /// Not recommended to use this constructor since offset in Z direction cannot be defined.
      /// </summary>
      public Dimension(uint xSize, uint ySize, int xOffset, int yOffset)
        : this(xSize, ySize, xOffset, yOffset, 0)
      {
      }

      /// <summary>
      /// X size
      /// </summary>
      public uint XSize
      {
        get { return _xSize; }
        set { _xSize = value; }
      }
      /// <summary>
      /// Y size
      /// </summary>
      public uint YSize
      {
        get { return _ySize; }
        set { _ySize = value; }
      }


      /// <summary>
      /// X offset
      /// </summary>
      public int XOffset
      {
        get { return _xOffset; }
        set { _xOffset = value; }
      }
      /// <summary>
      /// Y offset
      /// </summary>
      public int YOffset
      {
        get { return _yOffset; }
        set { _yOffset = value; }
      }
      /// <summary>
      /// Z offset
      /// </summary>
      public int ZOffset
      {
        get { return _zOffset; }
        set { _zOffset = value; }
      }
    }
    #endregion Helper classes

    protected string _itemName = "UNSET";
    protected string _itemType = "UNKNOWN";
    protected string _info = "UNKNOWN";
    protected int _grid = -1;
    protected int _site = -1;
    /// <summary>
    /// The enum's zero value; no constructor sets it, so only the setter changes it.
    /// </summary>
    protected EvoConstants.ItemState _presentState = default(EvoConstants.ItemState);

    /// <summary>
    /// Name must be non-empty, but type and info may be empty strings. Grid and site accept -1 and
    /// up: a grid of -1 passes, while -2 throws ArgumentException.
    /// </summary>
    public WtItemBase(string name, string typeOfItem, string additionalInfo, int grid, int site)
    {
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentException("Parameter 'name' must not be null or empty.");
      }
      if (typeOfItem == null)
      {
        throw new ArgumentNullException("Parameter 'typeOfItem' must not be null.");
      }
      if (additionalInfo == null)
      {
        throw new ArgumentNullException("Parameter 'additionalInfo' must not be null.");
      }
      if (grid < -1)
      {
        throw new ArgumentException("Parameter 'grid' must not be less than -1, actual value is " + grid + " .");
      }
      if (site < -1)
      {
        throw new ArgumentException("Parameter 'site' must not be less than -1, actual value is " + site + " .");
      }

      _itemName = name;
      _info = additionalInfo;
      _itemType = typeOfItem;
      _grid = grid;
      _site = site;
    }

    /// <summary>
    /// Item's name
    /// </summary>
    public string ItemName
    {
      get { return _itemName; }
      // Unlike the constructor, this setter does not reject a null or empty name.
      set { _itemName = value; }
    }
    /// <summary>
    /// Info string
    /// </summary>
    public string Info
    {
      get { return _info; }
      set { _info = value; }
    }

    /// <summary>
    /// Type of item
    /// </summary>
    public string ItemType
    {
      get { return _itemType; }
      set { _itemType = value; }
    }

    /// <summary>
    /// Actual grid
    /// </summary>
    public int Grid
    {
      get { return _grid; }
      // No lower-bound check here, so values below -1 can still be set after construction.
      set { _grid = value; }
    }

    /// <summary>
    /// Actual site
    /// </summary>
    public int Site
    {
      get { return _site; }
      // Labware.CreateXmlNodeForPersistance throws for a negative site, so a labware still at -1
      // cannot be persisted.
      set { _site = value; }
    }


    public EvoConstants.ItemState PresentState
    {
      get { return _presentState; }
      set { _presentState = value; }
    }
  }
}

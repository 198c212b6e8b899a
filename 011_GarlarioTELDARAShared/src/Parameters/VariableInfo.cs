/*
 * Holds one named variable value together with a hint text, a modified flag and a numeric range.
 * The three public constructors chain down to the four-argument one, which is the only place the
 * inputs are checked.
 */
using System;
using System.Xml.Serialization;

using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared.Parameters
{
  [SerializableAttribute]
  public class VariableInfo
  {
    private string _variableName = string.Empty;
    /// <summary>
    /// Holds any object; null is ruled out in the constructor but not in the VariableValue setter.
    /// </summary>
    private object _variableValue;
    private string _hint = string.Empty;
    private bool _modified = false;
    /// <summary>
    /// The defaults span the whole double range, so until they are set they bound nothing, and this
    /// class never compares the value against them.
    /// </summary>
    private double _minValue = double.MinValue;
    private double _maxValue = double.MaxValue;

    /// <summary>
    /// Only code inside the class can call this; it leaves the name empty and the value null, which
    /// the public constructors would reject.
    /// </summary>
    private VariableInfo()
    {
    }
    public VariableInfo(string varName, object varValue)
      : this(varName, varValue, string.Empty)
    {
    }
    public VariableInfo(string varName, object varValue, string hint)
      : this(varName, varValue, hint, false)
    {
    }

    /// <summary>
    /// For example, ("Volume", 5) arrives here as hint "" and modified false; ("", 5) throws
    /// ArgumentException and ("Volume", null) throws ArgumentNullException.
    /// </summary>
    public VariableInfo(string varName, object varValue, string hint, bool modified)
    {
      if (string.IsNullOrEmpty(varName))
      {
        throw new ArgumentException("Parameter 'varName' must not be null or empty.");
      }
      if (varValue == null)
      {
        throw new ArgumentNullException("Parameter 'varValue' must not be null.");
      }
      if (hint == null)
      {
        throw new ArgumentNullException("Parameter 'hint' must not be null.");
      }

      _variableName = varName;
      _variableValue = varValue;
      _hint = hint;
      _modified = modified;
    }


    public string VariableName
    {
      get { return _variableName; }
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentException("Value must not be null or empty string.");
        }
        _variableName = value;
      }
    }

    public object VariableValue
    {
      get { return _variableValue; }
      set { _variableValue = value; }
    }

    public string Hint
    {
      get { return _hint; }
      set { _hint = value; }
    }

    public bool Modified
    {
      get { return _modified; }
      set { _modified = value; }
    }


    public double MinValue
    {
      get { return _minValue; }
      set { _minValue = value; }
    }


    public double MaxValue
    {
      get { return _maxValue; }
      set { _maxValue = value; }
    }
  }
}

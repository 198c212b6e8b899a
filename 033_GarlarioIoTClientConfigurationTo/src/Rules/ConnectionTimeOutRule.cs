using System.Globalization;
using System.Windows.Controls;

namespace Garlario.IoT.Client.ConfigurationTool.Rules;

/// <summary>
/// Validation class for connection time out
/// </summary>
public class ConnectionTimeOutRule : ValidationRule

{
    /// <summary>
    /// Accepts positive integers without a leading zero: "10" passes, "010" and "0" fail.
    /// </summary>
    private readonly string PATTERN = @"^[1-9]+[0-9]*$";

    /// <summary>
    /// Method that manages the validation of the connection time out
    /// </summary>
    /// <param name="value"></param>
    /// <param name="cultureInfo"></param>
    /// <returns></returns>
    public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
    {
        // Non-string values become null through the cast and are reported as missing rather than
        // throwing.
        if (value == null || string.IsNullOrWhiteSpace((value as string)!))
            return new ValidationResult(false, "Please provide a timeout value");

        // Validate and return result
        var regex = new System.Text.RegularExpressions.Regex(PATTERN);
        // The regex is built on every validation call; the pattern is anchored so partial matches
        // fail.
        var matches = regex.Match((value as string)!);
        if (!matches.Success)
            return new ValidationResult(false, "Please only use numbers greater than 0 without leading 0");

        return ValidationResult.ValidResult;
    }
}

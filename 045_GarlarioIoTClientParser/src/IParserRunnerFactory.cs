/*
 * Contract whose single method creates a new IParserRunner on each call.
 */
namespace Garlario.IoT.Client.Parser;

public interface IParserRunnerFactory
{
    IParserRunner CreateParserRunner();
}

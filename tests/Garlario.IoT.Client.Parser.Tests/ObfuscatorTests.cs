using Garlario.IoT.Client.Parser.Contracts;
using Newtonsoft.Json;
using Xunit;

namespace Garlario.IoT.Client.Parser.Tests
{
    public class ObfuscatorTests
    {
        [Fact]
        public void StoredModesHashMaskAndReplaceValues()
        {
            // As the repository stores it: the modes as numbers (0 hash, 1 mask, 2 replace, 3 off).
            var configuration = JsonConvert.DeserializeObject<ObfuscationConfiguration>(@"{ ""IsObfuscationEnabled"": true, ""Properties"": [
                { ""Name"": ""User"", ""ObfuscationMode"": 0 },
                { ""Name"": ""RunName"", ""ObfuscationMode"": 1, ""Mask"": ""XX-XX"" },
                { ""Name"": ""MethodName"", ""ObfuscationMode"": 2, ""Replacements"": [ { ""Key"": ""Assay A"", ""Value"": ""Method 1"" } ] },
                { ""Name"": ""Plate"", ""ObfuscationMode"": 3 } ] }");
            var obfuscator = new Obfuscator(configuration);

            Assert.True(obfuscator.TryObfuscate("User", "anna", out var hashed));
            Assert.True(obfuscator.TryObfuscate("User", "anna", out var hashedAgain));
            // A hash has a fixed length of 44 and is the same for the same value, so hashed values
            // still match each other.
            Assert.Equal(44, hashed.Length);
            Assert.Equal(hashed, hashedAgain);
            Assert.True(obfuscator.TryObfuscate("RunName", "ABCDEFG", out var masked));
            // The mask is applied position by position: X replaces the character, '-' keeps it,
            // and characters past the mask stay, so ABCDEFG becomes XXCXXFG.
            Assert.Equal("XXCXXFG", masked);
            Assert.True(obfuscator.TryObfuscate("MethodName", "Assay A", out var replaced));
            Assert.Equal("Method 1", replaced);
            Assert.False(obfuscator.TryObfuscate("MethodName", "Assay B", out _));
            Assert.False(obfuscator.TryObfuscate("Plate", "P1", out _));
        }
    }
}

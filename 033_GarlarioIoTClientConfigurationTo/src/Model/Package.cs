/*
 * Plain data holder describing a package by name, version, description and release-notes file
 * path.
 */
namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    public class Package
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string ReleaseNotesFilePath { get; set; }
    }
}

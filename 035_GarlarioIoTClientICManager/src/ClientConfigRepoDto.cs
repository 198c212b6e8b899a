/*
 * Carries the stored server address, defaulting to localhost port 44354.
 */
using System;

namespace Garlario.IoT.Client.IC.Manager
{
    class ClientConfigRepoDto
    {
        public Uri ServerAddress { get; set; } = new Uri("http://localhost:44354");
    }
}

/*
 * Contract for finding an update for a channel and user version, and for getting its setup file;
 * an empty Option signals none.
 */
using System.Threading.Tasks;
using FlareNet.Core.Internals.Utility;

namespace FlareNet.Core.Internals
{
    internal interface IUpdateFacade
    {
        Task<Option<Update>> GetUpdate(string updateChannel, System.Version userVersion);

        Task<Option<string>> GetSetupFile(
            string updateChannel, 
            System.Version userVersion, 
            Update update,
            CertificateInfo certificateInfo);
    }
}

/*
 * Downloads an installer from an Azure blob to a local path and resumes a partial file when
 * possible. A "SetupInfo" file next to the target records the URI the partial file came from; a
 * different URI or a missing record discards the local file first. The local length compared with
 * the blob's size then decides among resuming, returning at once, or a fresh download.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Prism.Logging;
using System.Net.Http;

namespace MILAVEX.CaseDesigner.Core.AppUpdater;

internal class UpdateDownloader
{
    private readonly ILogger _logger;

    public UpdateDownloader(ILogger logger)
    {
        _logger = logger;
    }

    //Accepts both a SAS URL and a public blob URL
    public async Task<bool> DownloadUpdateAsync(
        Uri downloadUri,
        string localDestinationFilePath,
        string? azureBlobSasToken = null)
    {
        try
        {
            // The token is appended only when one is given and the URI has no signature yet. A URI
            // without a query gets '?' and one with a query gets '&', and any leading '?' of the
            // token is dropped.
            Uri uriToUse = azureBlobSasToken == null || downloadUri.Query.Contains("sig=")
                ? downloadUri
                : new Uri(downloadUri + (downloadUri.Query.Length == 0 ? "?" : "&") +
                    azureBlobSasToken.TrimStart('?'));

            var blobClient = new BlobClient(uriToUse);
            PathHelper.EnsureDirectoryExists(localDestinationFilePath);

            string directory = Path.GetDirectoryName(localDestinationFilePath);
            var localMetaFilePath = Path.Combine(directory, "SetupInfo");

            if(File.Exists(localMetaFilePath))
            {
                var previousDownloadURI = await File.ReadAllTextAsync(localMetaFilePath);
                // Compares against downloadUri, not uriToUse, so a changed token alone does not
                // discard the partial file.
                bool appURICorrspondsToDownloadedSetup = previousDownloadURI.Equals(downloadUri.ToString()); //Checking whether the same version is being downloaded

                if(!appURICorrspondsToDownloadedSetup)
                {
                    File.Delete(localDestinationFilePath); //Deleting the local file if the content is not biting with the file being served
                    File.Delete(localMetaFilePath);
                }
            }
            else
            {
                // Without a record the file's origin is unknown, so the file is removed.
                File.Delete(localDestinationFilePath);
            }

            long existingLength = 0;
            if(File.Exists(localDestinationFilePath))
            {

                var destinationFile = new FileInfo(localDestinationFilePath);
                existingLength = destinationFile.Length;
            }

            var blobSize = (await blobClient.GetPropertiesAsync()).Value.ContentLength;

            //Checking and doing only the necessary amount of work
            if (existingLength > 0 && existingLength < blobSize)
            {

                // Resumes at the existing length: with 40 MB on disk of a 100 MB blob, reading
                // starts at offset 40 MB and the remaining 60 MB are appended.
                await using Stream blobStream = await blobClient.OpenReadAsync(new BlobOpenReadOptions(false)
                {
                    Position = existingLength
                });
                await using var fileStream = new FileStream(localDestinationFilePath, FileMode.Append, FileAccess.Write, FileShare.None);

                await blobStream.CopyToAsync(fileStream);
            }
            else if(existingLength == blobSize)
            {
                return true; //Already downloaded
            }
            else//there is no partial file, start fresh
            {
                // Covers both a missing local file and one longer than the blob. The record is
                // written before the copy so that an interrupted download can resume later.
                File.WriteAllText(localMetaFilePath, downloadUri.ToString());
                await using Stream blobStream = await blobClient.OpenReadAsync(0, default, default);
                await using var fileStream = new FileStream(localDestinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None);

                await blobStream.CopyToAsync(fileStream);
            }
            return true;
        }
        catch (Azure.RequestFailedException ex)
        {
            _logger.Log("Azure Blob download failed: " + ex.Message);
            return false;
        }
        catch (Exception ex)
        {
            _logger.Log("Error saving update: " + ex);
            // Errors other than Azure request failures propagate, and the service turns them into
            // UpdateFailed.
            throw;
        }
    }
}

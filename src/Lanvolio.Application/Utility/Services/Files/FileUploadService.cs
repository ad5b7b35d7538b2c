using Microsoft.AspNetCore.Http;

namespace Lanvolio.Utility.Services.Files;

public interface IFileUploadService
{
    Task<UploadResult> Upload(IFormFile file, string folder);
}

public class UploadResult
{
    public bool IsSuccessful { get; init; }
    public string Path { get; init; }
    public string Message { get; init; }
}

/// <summary>
/// Saves uploads on local disk under the configured root folder (the service's wwwroot) and
/// answers the file's path relative to that root.
/// </summary>
public class FileUploadService(string rootFolder) : IFileUploadService
{
    public async Task<UploadResult> Upload(IFormFile file, string folder)
    {
        var relativeFolder = folder.Trim('/');
        var fileName = $"{Guid.NewGuid()}{System.IO.Path.GetExtension(file.FileName)}";
        var directory = System.IO.Path.Combine(rootFolder, relativeFolder);
        Directory.CreateDirectory(directory);

        await using var stream = File.Create(System.IO.Path.Combine(directory, fileName));
        await file.CopyToAsync(stream);

        return new UploadResult { IsSuccessful = true, Path = $"/{relativeFolder}/{fileName}", Message = "File uploaded" };
    }
}

/*
 * Save contract: affected-row count, success flag with message, or synchronous boolean.
 */
namespace Lanvolio.Utility.Extensions;

public interface IDbContext
{
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);

    Task<(bool isSuccess, string message)> SaveAsync(CancellationToken cancellationToken = default);

    bool Save();
}

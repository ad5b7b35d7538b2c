using System.Linq.Expressions;
using Lanvolio.Utility.DTO.Results;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Utility.Extensions;

public static class QueryableExtensions
{
    public static IQueryable<T> If<T>(this IQueryable<T> query, bool condition, Expression<Func<T, bool>> predicate)
        => condition ? query.Where(predicate) : query;

    public static IQueryable<T> If<T>(this IQueryable<T> query, bool condition, Expression<Func<T, bool>> predicate,
        Expression<Func<T, bool>> elsePredicate)
        => query.Where(condition ? predicate : elsePredicate);

    /// <summary>
    /// A page below 1 reads as the first page and a size below 1 as the default size, so the
    /// offset sent to the database is never negative.
    /// </summary>
    public static async Task<PaginatedList<T>> AsPaginatedList<T>(this IQueryable<T> query, int page, int pageSize,
        CancellationToken cancellationToken = default)
    {
        page = Math.Max(page, 1);
        pageSize = pageSize < 1 ? 10 : pageSize;
        var count = await query.CountAsync(cancellationToken);
        var items = await query.Skip((page - 1) * pageSize).Take(pageSize).ToListAsync(cancellationToken);
        return new PaginatedList<T>(items, count, page, pageSize);
    }
}

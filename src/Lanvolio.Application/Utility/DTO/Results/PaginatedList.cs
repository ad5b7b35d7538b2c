/*
 * One page of query results with the total count, and PagedResult wrapping it as a successful
 * Result whose Code stays Success.
 */
namespace Lanvolio.Utility.DTO.Results;

public class PaginatedList<T>
{
    public PaginatedList(IEnumerable<T> items, int totalCount, int page, int pageSize)
    {
        // ToList runs a lazy query once here, so reading Items later does not query again.
        Items = items.ToList();
        TotalCount = totalCount;
        Page = page;
        PageSize = pageSize;
    }

    public List<T> Items { get; }
    public int TotalCount { get; }
    public int Page { get; }
    public int PageSize { get; }
}

public class PagedResult<T> : Result<PaginatedList<T>>
{
    public PagedResult(PaginatedList<T> list)
    {
        IsSuccess = true;
        Message = string.Empty;
        Data = list;
    }
}

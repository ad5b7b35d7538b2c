/*
 * MediatR contracts: commands answer IResult or IResult<T>, queries IResult<T>, and paginated
 * queries IResult<PaginatedList<T>>. Handlers derive from the abstract bases, which supply result
 * helpers and fix the Handle signature MediatR calls. The paginated base lets a subclass return
 * the concrete PagedResult and adapts it to the interface signature.
 */
using Lanvolio.Utility.DTO.Results;
using MediatR;

namespace Lanvolio.Utility.Requests;

public interface ICommand : IRequest<IResult>;

public interface ICommand<T> : IRequest<IResult<T>>;

public abstract class Command : ICommand;

public abstract class Command<T> : ICommand<T>;

public interface IQuery<T> : IRequest<IResult<T>>;

public interface IPaginatedQuery<T> : IQuery<T>
{
    int Page { get; set; }
    int PageSize { get; set; }
}

/// <summary>
/// T is the item type: a PaginatedQuery&lt;string&gt; is an
/// IPaginatedQuery&lt;PaginatedList&lt;string&gt;&gt;, so its handler answers
/// IResult&lt;PaginatedList&lt;string&gt;&gt;.
/// </summary>
public abstract class PaginatedQuery<T> : IPaginatedQuery<PaginatedList<T>>
{
    public int Page { get; set; }
    public int PageSize { get; set; }
}

public interface ICommandHandler<in TCommand> : IRequestHandler<TCommand, IResult> where TCommand : ICommand;

public interface ICommandHandler<in TCommand, T> : IRequestHandler<TCommand, IResult<T>> where TCommand : ICommand<T>;

public interface IQueryHandler<in TQuery, T> : IRequestHandler<TQuery, IResult<T>> where TQuery : IQuery<T>;

public interface IPaginatedQueryHandler<in TQuery, T> : IQueryHandler<TQuery, T> where TQuery : IPaginatedQuery<T>;

/// <summary>
/// Result helpers shared by the handler base classes.
/// </summary>
public abstract class RequestHandler
{
    protected static Result Success(string message) => Result.Success(message);
    /// <summary>
    /// A typed argument binds to Result.Success&lt;T&gt; rather than the object overload, so the
    /// result keeps its type.
    /// </summary>
    protected static Result<T> Success<T>(string message, T data) => Result.Success(message, data);
    protected static Result Failed(string message, ResultCode code = ResultCode.Failure) => Result.Failure(message, code);
    protected static Result<T> Failed<T>(string message, ResultCode code = ResultCode.Failure) => Result.Failure<T>(message, code);
    /// <summary>
    /// NotFound and NoPermission return a plain Result, which fits handlers answering IResult. A
    /// typed handler uses Failed&lt;T&gt; with the matching code instead.
    /// </summary>
    protected static Result NotFound(string message) => Result.NotFound(message);
    protected static Result NoPermission(string message) => Result.NoPermission(message);
}

public abstract class CommandHandler<TCommand> : RequestHandler, ICommandHandler<TCommand> where TCommand : ICommand
{
    public abstract Task<IResult> Handle(TCommand request, CancellationToken cancellationToken);
}

public abstract class CommandHandler<TCommand, T> : RequestHandler, ICommandHandler<TCommand, T> where TCommand : ICommand<T>
{
    public abstract Task<IResult<T>> Handle(TCommand request, CancellationToken cancellationToken);
}

public abstract class QueryHandler<TQuery, T> : RequestHandler, IQueryHandler<TQuery, T> where TQuery : IQuery<T>
{
    public abstract Task<IResult<T>> Handle(TQuery request, CancellationToken cancellationToken);
}

/// <summary>
/// Does not derive from RequestHandler, so the result helpers above are not inherited here.
/// </summary>
public abstract class PaginatedQueryHandler<TQuery, T> : IPaginatedQueryHandler<TQuery, PaginatedList<T>>
    where TQuery : PaginatedQuery<T>
{
    public abstract Task<PagedResult<T>> Handle(TQuery request, CancellationToken cancellationToken);

    /// <summary>
    /// This explicit implementation is what MediatR invokes. Returning the awaited PagedResult
    /// works because PagedResult&lt;T&gt; is a Result&lt;PaginatedList&lt;T&gt;&gt;, which
    /// implements IResult&lt;PaginatedList&lt;T&gt;&gt;.
    /// </summary>
    async Task<IResult<PaginatedList<T>>> IRequestHandler<TQuery, IResult<PaginatedList<T>>>.Handle(TQuery request, CancellationToken cancellationToken)
        => await Handle(request, cancellationToken);
}

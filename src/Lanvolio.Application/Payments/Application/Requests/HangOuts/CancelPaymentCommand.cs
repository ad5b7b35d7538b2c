/*
 * Request carrying the identifier of the payment that a cancel command acts on.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Payments.Application.Requests.HangOuts;

public class CancelPaymentCommand : ICommand
{
    public Guid PaymentId { get; set; }
}

/*
 * Carries the values for updating one user, identified by UserId: new first and last names, email
 * and phone number.
 */
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Lanvolio.Application.Repository;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Users
{
    public class UpdateUserCommand : ICommand
    {
        public Guid UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }

    }
}

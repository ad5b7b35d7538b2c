/*
 * Declares an access-token request class with no properties and no handler.
 */
using Microsoft.AspNetCore.Http;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.Services;

namespace Lanvolio.Users.Application.Requests.Authentication
{
	public class GetAccessTokenCommand
	{
	}
}

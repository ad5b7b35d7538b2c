/*
 * Declares InitDb as an Entity Framework Core migration whose parameterless constructor does
 * nothing.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable enable

namespace Lanvolio.Infrastructure.Migrations
{
    public partial class InitDb : Migration
    {
        public InitDb()
        {
        }
    }
}
#nullable disable

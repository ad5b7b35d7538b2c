/*
 * The location hierarchy as entities and DTOs: a country holds its states, LGAs and cities point
 * at a state, and a city may also point at an LGA. Town carries only a key.
 */
namespace Lanvolio.Locations.Models.Entities
{
    public class Country
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Starts empty, so states can be added to a new country without a null check.
        /// </summary>
        public List<State> States { get; set; } = [];
    }

    public class State
    {
        public Guid Id { get; set; }
        public Guid CountryId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }

    public class Lga
    {
        public Guid Id { get; set; }
        public Guid StateId { get; set; }
        public string Name { get; set; }
    }

    public class City
    {
        public Guid Id { get; set; }
        public Guid StateId { get; set; }
        /// <summary>
        /// Nullable, so a city may sit directly under a state with no LGA.
        /// </summary>
        public Guid? LgaId { get; set; }
        public string Name { get; set; }
    }

    public class Town
    {
        public Guid Id { get; set; }
    }
}

namespace Lanvolio.Locations.Models.DTO
{
    public class CountryDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// CountryCode and FlagUrl differ from the entity, which names the code Code and has no
        /// flag field.
        /// </summary>
        public string CountryCode { get; set; }
        public string FlagUrl { get; set; }
        public List<StateDto> States { get; set; }
    }

    public class StateDto
    {
        public Guid Id { get; set; }
        public Guid CountryId { get; set; }
        public string Name { get; set; }
    }

    public class LgaDto
    {
        public Guid Id { get; set; }
        public Guid StateId { get; set; }
        public string Name { get; set; }
    }

    public class CityDto
    {
        public Guid Id { get; set; }
        public Guid StateId { get; set; }
        public Guid? LgaId { get; set; }
        public string Name { get; set; }
    }
}

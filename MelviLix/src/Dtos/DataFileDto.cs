/*
 * Pairs a node item's long id with its Guid; object initializers must set both.
 */
using System;

namespace MelviLix.Dtos
{
    public record DataFileDto
    {
        public required long NodeItemId { get; set; }

        public required Guid NodeItemGuid { get; set; }
    }
}

/*
 * Lists the ids of binaries touched by an update; Ids stays null until assigned.
 */
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class UpdatedBinaryIdsResponse
{
    public IEnumerable<int> Ids { get; set; }
}

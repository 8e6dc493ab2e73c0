/*
 * Returns key and title translation pairs for one culture, which defaults to "en_US"; Translations
 * has no initializer, so it stays null until assigned.
 */
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class TranslationsResponse
{
    public long LastModifiedStamp { get; set; }

    public string CultureInfo { get; set; } = "en_US";
    public List<TranslationResponse> Translations { get; set; }
}
public class TranslationResponse
{
    public string Key { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;
}

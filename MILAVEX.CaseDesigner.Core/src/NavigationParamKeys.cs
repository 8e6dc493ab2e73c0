namespace MILAVEX.CaseDesigner.Core
{
    public static class NavigationParamKeys
    {
        public const string ComponentId = "ComponentDbId";
        /// <summary>
        /// Key used in navigation parameters to name a section.
        /// </summary>
        public static StringId SectionName { get; } = StringId.Create(nameof(SectionName));
    }
}

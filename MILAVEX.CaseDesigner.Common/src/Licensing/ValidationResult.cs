namespace MILAVEX.CaseDesigner.Common.Licensing
{
    /// <summary>
    /// Outcome of activation or startup validation, carrying the licence either way so events can
    /// report it.
    /// </summary>
    internal record ValidationResult
    {
        /// <summary>
        /// True if the license is valid.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Gets the result message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets associated license.
        /// </summary>
        public License License { get; }

        /// <summary>
        /// Private so that results are built only through WithError and WithSuccess.
        /// </summary>
        private ValidationResult(bool success, string message, License license)
        {
            this.Success = success;
            this.Message = message;
            this.License = license;
        }

        internal static ValidationResult WithError(string errorMessage, License license)
        {
            return new ValidationResult(false, errorMessage, license);
        }

        internal static ValidationResult WithSuccess(string message, License license)
        {
            return new ValidationResult(true, message, license);
        }
    }
}

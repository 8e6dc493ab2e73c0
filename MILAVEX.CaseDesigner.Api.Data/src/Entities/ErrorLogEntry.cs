/*
 * Records one unhandled client error: a message and a hash for spotting duplicates, plus optional
 * license and computer keys, exception details and a timestamp. The argument constructor and its
 * Create wrapper require both message and hash. The parameterless constructor leaves every field
 * unset.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace MILAVEX.CaseDesigner.Api.Data.Entities
{
    [Description("Contains a record of all unhandled errors in casedesigner clients.")]
    public class ErrorLogEntry : IEntity
    {
        public ErrorLogEntry()
        {
        }

        /// <summary>
        /// A null or empty message or hash throws ArgumentNullException. The message is checked and
        /// stored before the hash is checked.
        /// </summary>
        public ErrorLogEntry(string message, string errorhash)
        {
            if (string.IsNullOrEmpty(message)) throw new ArgumentNullException(nameof(message));

            Message = message;
            if (string.IsNullOrEmpty(errorhash)) throw new ArgumentNullException(nameof(errorhash));

            ErrorHash = errorhash;
        }

        public static ErrorLogEntry Create(string message, string errorhash)
        {
            return new ErrorLogEntry(message, errorhash);
        }

        [Description("Stores the users license (activation) key, if available")]
        [MaxLength(40)]
        [StringLength(40)]
        public string ActivationKey { get; set; }

        [Description("Stores the users computer key, if available")]
        [MaxLength(40)]
        [StringLength(40)]
        public string ComputerKey { get; set; }

        /// <summary>
        /// Up to 256 characters; entries that share a hash describe the same error.
        /// </summary>
        [Required]
        [Description("Hash of the error to identify duplicates")]
        [MaxLength(256)]
        [StringLength(256)]
        public string ErrorHash { get; set; }

        [Description("Stores additional information on exceptions")]
        public string ExceptionDetails { get; set; }

        [Key]
        [Required]
        [Description("Unique identifier")]
        public int Id { get; set; }

        [Required]
        [Description("Stores the simple error message ")]
        [MaxLength(2048)]
        [StringLength(2048)]
        public string Message { get; set; }

        /// <summary>
        /// Nullable and set by neither constructor, so callers must assign it.
        /// </summary>
        [Description("Stores the timestamp when the error was logged.")]
        public DateTimeOffset? TimeStamp { get; set; }
    }

}

/*
 * Stores a price for one component code as a keyed row, built either through the checked
 * constructor or, without checks, through CreateComponentPriceUnsafe.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
{

    [Description("USer Price table")]
    public class ComponentPrice
    {
        /// <summary>
        /// Internal, so code outside this assembly gets an unchecked instance only through
        /// CreateComponentPriceUnsafe, with Code left null.
        /// </summary>
        internal ComponentPrice() { }


        public static ComponentPrice CreateComponentPriceUnsafe()
        {
            return new ComponentPrice();
        }

        /// <summary>
        /// Rejects a null or empty code with ArgumentNullException. Price is stored as given,
        /// including 0 or a negative value.
        /// </summary>
        public ComponentPrice(string code, double price)
        {
            if (string.IsNullOrEmpty(code))
                throw new ArgumentNullException("code");
            Code = code;
            Price = price;
        }

        public static ComponentPrice Create(string code, double price)
        {
            return new ComponentPrice(code, price);
        }



        [MaxLength(50)]
        [StringLength(50)]
        [Description("Component Code")]
        [Required()]
        public string Code { get; set; }

        [Key()]
        [Description("Unique identifier")]
        [Required()]
        public int Id { get; set; }
        [Description("Price")]
        [Required()]
        public double Price { get; set; }
    }
}

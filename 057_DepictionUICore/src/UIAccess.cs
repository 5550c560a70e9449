/*
 * Static access to the user-interface side of the program; so far the descriptor of the product
 * that is running (names, folders, file extension), which the start-up hands in.
 */
using Depiction.UI.Core.Product;

namespace Depiction.UI.Core
{
    public static class UIAccess
    {
        private static BaseProduct product = new DepictionProduct();

        /// <summary>
        /// The product that is running. The start-up sets it before anything reads it.
        /// </summary>
        public static BaseProduct Product
        {
            get { return product; }
            set { product = value; }
        }
    }
}

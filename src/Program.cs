/*
 * Starts the editor's main window after setting the license state. A site license flag wins;
 * otherwise a license file is validated, which also supplies Buyer. Without that file, the program
 * counts as licensed while trial time remains. Any exception, including one from the running form,
 * goes to the shared exception handler.
 */
using System;
using System.Windows.Forms;
using System.IO;

using Calvirix.Util;
using Calvirix.Hipaa.Data;
using Calvirix.Hipaa.Util;

namespace Calvirix.Hipaa.Editor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                if (SiteLicense)
                {
                    Licensed = true;
                    Buyer = SiteLicenseBuyer;
                }
                else
                {

                    // When no license file exists, Buyer keeps its default trial text.
                    if (File.Exists(LicenseFile))
                        Licensed = CLicense2.ValidLicenseFile(LicenseFile, Product, out Buyer);
                    else
                        Licensed = (CTrial.Left(Product) > 0);

                }
                Application.Run(new Main());

            }
            catch (Exception e)
            {
                Prog.AppException(e);
            }

        }

        public static int ProductID = 2;
        /// <summary>
        /// Static initializers run in declaration order, so ProductID is set before Product,
        /// AppDataFolder and LicenseFile are derived from it.
        /// </summary>
        public static string Product = CalvirixProduct.Name(ProductID);
        public static string AppDataFolder = CalvirixProduct.AppFolder(ProductID);
        public static string Buyer = "Trial Software";
        public static bool Licensed = false;
        public static string LicenseFile = CalvirixProduct.LicenseFileFQN(ProductID);
        static bool SiteLicense = false;
        static string SiteLicenseBuyer = "buyer.example";

    }
}

/*
 * Builds one self-contained HTML page for the map view. Run loads Index.html and three assets
 * embedded in the assembly, then swaps each asset's link or script tag for an inline style or
 * script block that holds the asset's text. GetFileContent logs each load and returns an empty
 * string when a resource is absent, so Run still returns a page, with empty blocks for any missing
 * assets.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.StaticClasses;

namespace VELLATIA.BL.Classes
{
    public class SkobblerHtmlGenerator : ISkobblerHtmlGenerator
    {
        private string _htmlRoot = "Webcontent";

        private async Task<string> GetFileContent(string fileName, Assembly assembly)
        {
            Logger.Append(string.Format("Loading {0}", fileName), LogLevel.Any);


            var s = "";

            // Manifest names join the assembly name, the folder and the file name with dots, so
            // for an assembly named VELLATIA.BL, Index.html is looked up as
            // VELLATIA.BL.Webcontent.Index.html.
            var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + "." + _htmlRoot+"." +fileName);

            if (stream != null)
            {
                using (var sr = new StreamReader(stream))
                {
                    s = await sr.ReadToEndAsync();
                }


                Logger.Append(string.Format("Loaded {0}", fileName), LogLevel.Any);
            }
            else
            {
                Logger.Append(string.Format("Failed to load {0}", fileName), LogLevel.Any);
            }

            return s;
        }


        public async Task<string> Run()
        {
                var assembly = typeof(SkobblerHtmlGenerator).GetTypeInfo().Assembly;

                var indexHtml = await GetFileContent("Index.html", assembly);
                var leafletJs = await GetFileContent("leaflet.js", assembly);
                var leafletCss = await GetFileContent("leaflet.css", assembly);
                var skobblerJs = await GetFileContent("skobbler-2.0.js", assembly);


                // Replace matches the tag text exactly, so if Index.html writes the tag any other
                // way, the asset stays external and is not inlined.
                indexHtml = indexHtml.Replace(
                              "<link rel=\"stylesheet\" href=\"leaflet.css\"/>",
                              "<style>\r\n" +
                              leafletCss + "\r\n" +
                              "</style>");


                indexHtml = indexHtml.Replace(
                    "<script src=\"leaflet.js\"></script>",
                    "<script>\r\n" +
                    leafletJs + "\r\n" +
                    "</script>");


                indexHtml = indexHtml.Replace(
                    "<script src=\"skobbler-2.0.js\"></script>",
                    "<script>\r\n" +
                    skobblerJs + "\r\n" +
                    "</script>");
                return indexHtml;
            
        }
    }
}

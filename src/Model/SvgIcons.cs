/*
 * Maps an icon keyword to an SVG image source built from inline SVG markup. The match ignores
 * letter case, and any other keyword yields null. Each keyword check only fills a local string. A
 * single step at the end turns that string into an image source, so adding an icon means adding
 * one more check that sets the string.
 */
using FFImageLoading.Svg.Forms;
using System;

namespace calvitix.Model
{
    class SvgIcons
    {
        /// <summary>
        /// IconSearch must not be null, because ToUpper is called on it before any comparison. The
        /// comparison is against upper-case keywords, so for example "chrono", "Chrono" and
        /// "CHRONO" all select the same markup.
        /// </summary>
        public static SvgImageSource findIcon(string IconSearch)
        {
            // The string stays empty unless a keyword matches. That empty value is what steers the
            // method to its null return.
            string SvgImageString = string.Empty;

            // Example: "club" upper-cases to "CLUB" and selects this markup. The later checks then
            // fail, so the value is left as it is.
            if (IconSearch.ToUpper().Equals("CLUB"))
            {
                // All three icons share a 276 by 140 viewBox and the same rounded-rectangle
                // background path, so they render with one aspect ratio.
                SvgImageString  = @"<svg version=""1.1"" id=""Livello_1"" xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" x=""0px"" y=""0px""	 viewBox=""0 0 276 140"" style=""enable-background:new 0 0 276 140;"" xml:space=""preserve""><path id=""XMLID_1_"" style=""fill:#2A2D7C;stroke:#000000;stroke-miterlimit:10;"" d=""M264,140H12c-6.6,0-12-5.4-12-12V12	C0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z""/><text id=""XMLID_2_"" transform=""matrix(1 0 0 1 10 102.8871)"" style=""fill:#FFFFFF; font-family:'MVBoli'; font-size:90.6326px;"">TEAM</text></svg>";
            }

            // These checks are separate ifs rather than else-ifs. Because the three keywords
            // differ, at most one of them can assign the string.
            if (IconSearch.ToUpper().Equals("CHRONO"))
            {
                // Unlike the two text icons, this one draws its picture from grouped paths laid
                // over the shared background.
                SvgImageString =  @"<svg version=""1.1"" id=""Livello_1"" xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" x=""0px"" y=""0px""	 viewBox=""0 0 276 140"" style=""enable-background:new 0 0 276 140;"" xml:space=""preserve""><path id=""XMLID_68_"" style=""fill:#2A2D7C;stroke:#000000;stroke-miterlimit:10;"" d=""M264,140H12c-6.6,0-12-5.4-12-12V12	C0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z""/><g id=""XMLID_82_"">	<path id=""XMLID_94_"" style=""fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;"" d=""M191.5,80.7c-0.1,28-22.9,50.7-50.8,50.6		c-28-0.1-50.7-22.7-50.7-50.6c0-28.2,22.8-50.9,51-50.9C168.9,29.9,191.6,52.7,191.5,80.7z M140.7,121		c21.9,0.2,40.3-17.8,40.5-39.8c0.2-22.6-17.6-40.7-40.2-41c-22-0.2-40.4,17.8-40.6,39.9C100.2,102.7,118,120.8,140.7,121z""/>	<path id=""XMLID_78_"" style=""fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;"" d=""M135.7,26.8c0-2.8,0-5.5,0-8.4		c-2.9,0-5.7,0-8.5,0c-3.1,0-4-0.9-4-4.1c0-0.9-0.1-1.8,0-2.7c0.2-1.7,1.3-2.8,3.1-2.8c9.7,0,19.5,0,29.2,0c1.6,0,2.8,1.1,3,2.8		c0.1,1.3,0.1,2.7,0,4c-0.1,1.7-1.3,2.8-3.1,2.8c-2.6,0-5.2,0-7.7,0c-0.5,0-1.1,0-1.7,0.1c0,2.8,0,5.5,0,8.4		C142.4,26.8,139.2,26.8,135.7,26.8z""/>	<path id=""XMLID_77_"" style=""fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;"" d=""M108.8,36.7c-4.2,4.3-8.3,8.4-12.3,12.5		c-1.8-1.7-3.9-3.6-5.9-5.7c-1.4-1.5-1.1-3.9,0.3-5.4c2.1-2.2,4.3-4.4,6.5-6.5c1.8-1.7,4.2-1.7,6,0		C105.4,33.3,107.2,35.1,108.8,36.7z""/>	<path id=""XMLID_76_"" style=""fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;"" d=""M184.9,48.9c-4.2-4.2-8.3-8.3-12.4-12.4		c1.6-1.7,3.4-3.8,5.4-5.6c1.5-1.4,3.8-1.2,5.3,0.2c2.3,2.2,4.6,4.4,6.7,6.7c1.6,1.7,1.5,4,0,5.8c-0.2,0.2-0.4,0.4-0.6,0.6		C187.8,46,186.3,47.6,184.9,48.9z""/>	<path id=""XMLID_86_"" style=""fill:#00AEEF;stroke:#000000;stroke-miterlimit:10;"" d=""M140.7,121c-22.7-0.2-40.5-18.3-40.3-40.9		c0.2-22.1,18.6-40.2,40.6-39.9c22.6,0.3,40.5,18.4,40.2,41C181,103.1,162.6,121.2,140.7,121z M156.4,111.5		c14.8-7.4,23.1-25.2,17-42.4c-2.9-8.3-8.4-14.7-16.2-18.9c-5.1-2.8-10.5-4.2-16.3-4.2c0,0.4-0.1,0.6-0.1,0.8c0,11,0,22,0,33.1		c0,0.6,0.2,1.3,0.5,1.8c4.3,8.5,8.6,17,12.9,25.5C154.9,108.6,155.6,110,156.4,111.5z M106.1,82.2c3.8,0,7.6,0,11.2,0		c0-1.2,0-2.3,0-3.3c-3.8,0-7.5,0-11.2,0C106.1,80.1,106.1,81.1,106.1,82.2z M139.2,103.9c0,3.8,0,7.5,0,11.2c1.2,0,2.2,0,3.3,0		c0-3.8,0-7.5,0-11.2C141.3,103.9,140.3,103.9,139.2,103.9z""/>	<path id=""XMLID_71_"" d=""M156.4,111.5c-0.8-1.5-1.5-2.9-2.2-4.3c-4.3-8.5-8.6-17-12.9-25.5c-0.3-0.6-0.5-1.2-0.5-1.8		c0-11,0-22,0-33.1c0-0.2,0-0.4,0.1-0.8c5.8-0.1,11.3,1.4,16.3,4.2c7.8,4.3,13.2,10.6,16.2,18.9C179.5,86.3,171.2,104,156.4,111.5z""		/>	<path id=""XMLID_70_"" d=""M106.1,82.2c0-1.2,0-2.2,0-3.3c3.7,0,7.4,0,11.2,0c0,1.1,0,2.1,0,3.3C113.7,82.2,110,82.2,106.1,82.2z""/>	<path id=""XMLID_69_"" d=""M139.2,103.9c1.1,0,2.1,0,3.3,0c0,3.7,0,7.4,0,11.2c-1,0-2.1,0-3.3,0C139.2,111.4,139.2,107.7,139.2,103.9z		""/></g></svg>";
            }

            // This markup matches the CLUB one except for its text and its x offset, which is 70
            // in the transform instead of 10.
            if (IconSearch.ToUpper().Equals("POSSEX"))
            {
                SvgImageString = @"<svg version=""1.1"" id=""Livello_1"" xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" x=""0px"" y=""0px""	 viewBox=""0 0 276 140"" style=""enable-background:new 0 0 276 140;"" xml:space=""preserve""><path id=""XMLID_1_"" style=""fill:#2A2D7C;stroke:#000000;stroke-miterlimit:10;"" d=""M264,140H12c-6.6,0-12-5.4-12-12V12	C0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z""/><text id=""XMLID_2_"" transform=""matrix(1 0 0 1 70 102.8871)"" style=""fill:#FFFFFF; font-family:'MVBoli'; font-size:90.6326px;"">SEX</text></svg>";
            }

            // Only a non-empty string is parsed, through FFImageLoading's
            // SvgImageSource.FromSvgString.
            if (!string.IsNullOrEmpty(SvgImageString))
            {
                return SvgImageSource.FromSvgString(SvgImageString);
            }

            // Any keyword other than the three above ends here. Callers must therefore handle a
            // null image source.
            return null;
        }
    }
}

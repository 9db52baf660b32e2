/*
 * Builds vector images from SVG markup held as text, using FFImageLoading's SvgImageSource.
 * findIcon maps a key word to one of several embedded SVG strings and wraps it in an image source,
 * returning null for an unknown key. createImage returns SVG markup for a bib number rather than
 * an image, and creaImmagine turns any such markup string into an image source. The three methods
 * share no state and can be called in any order. Every member except creaImmagine carries the
 * Obsolete attribute, so the compiler warns wherever they are still used.
 */
using FFImageLoading.Svg.Forms;
using System;

namespace calvitix.Model
{
    /// <summary>
    /// The static helpers neither read nor write the four image-source properties, so setting
    /// ImageSource does not change what findIcon returns.
    /// </summary>
    public class ModelloOggetti
    {
        /// <summary>
        /// This and the three properties below it are plain auto-properties that stay null until
        /// assigned, and each read or write of them raises a compiler warning.
        /// </summary>
        [Obsolete("questo membro è obsoleto")]
        public SvgImageSource ImageSource { get; set; }
        [Obsolete("questo membro è obsoleto")]
        public SvgImageSource ClubSource { get; set; }
        [Obsolete("questo membro è obsoleto")]
        public SvgImageSource ChronoSource { get; set; }
        [Obsolete("questo membro è obsoleto")]
        public SvgImageSource SexSource { get; set; }
        /// <summary>
        /// The key is upper-cased before the switch, so "gps", "Gps" and "GPS" all pick the same
        /// icon. A null key throws a NullReferenceException at the ToUpper call instead of
        /// returning null, so callers must pass a non-null string.
        /// </summary>
        [Obsolete("questo metodo è obsoleto")]
        public static SvgImageSource findIcon(string IconSearch)
        {
            // Starts empty so that a key matching no case leaves it empty, which the check after
            // the switch turns into a null result.
            string xml = string.Empty;

            // Seven keys are recognised: CLUB, CHRONO, POSSEX, ICONCOUNTER, MAP, GPS and
            // TACHIMETRO. Each case only assigns markup, and the conversion to an image happens
            // once, after the switch.
            switch (IconSearch.ToUpper())
            {
                case "CLUB":
                    // Every icon in this switch uses the same 276 by 140 viewBox and starts with
                    // the same rounded-rectangle background path, so all of them render with the
                    // same aspect ratio of about 2 to 1 (276 / 140 ≈ 1.97). The CLUB icon adds a
                    // single white text element on top.
                    xml = "<svg version=\"1.1\" id=\"Livello_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\t viewBox=\"0 0 276 140\" style=\"enable-background:new 0 0 276 140;\" xml:space=\"preserve\"><path id=\"XMLID_1_\" style=\"fill:#2A2D7C;stroke:#000000;stroke-miterlimit:10;\" d=\"M264,140H12c-6.6,0-12-5.4-12-12V12\tC0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z\"/><text id=\"XMLID_2_\" transform=\"matrix(1 0 0 1 10 102.8871)\" style=\"fill:#FFFFFF; font-family:'MVBoli'; font-size:90.6326px;\">TEAM</text></svg>";
                break;
                case "CHRONO":
                    // CHRONO is built from several paths grouped in one g element. The tab
                    // characters inside the string fall in SVG whitespace and path data, where
                    // they act as separators.
                    xml = "<svg version=\"1.1\" id=\"Livello_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\t viewBox=\"0 0 276 140\" style=\"enable-background:new 0 0 276 140;\" xml:space=\"preserve\"><path id=\"XMLID_68_\" style=\"fill:#2A2D7C;stroke:#000000;stroke-miterlimit:10;\" d=\"M264,140H12c-6.6,0-12-5.4-12-12V12\tC0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z\"/><g id=\"XMLID_82_\">\t<path id=\"XMLID_94_\" style=\"fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;\" d=\"M191.5,80.7c-0.1,28-22.9,50.7-50.8,50.6\t\tc-28-0.1-50.7-22.7-50.7-50.6c0-28.2,22.8-50.9,51-50.9C168.9,29.9,191.6,52.7,191.5,80.7z M140.7,121\t\tc21.9,0.2,40.3-17.8,40.5-39.8c0.2-22.6-17.6-40.7-40.2-41c-22-0.2-40.4,17.8-40.6,39.9C100.2,102.7,118,120.8,140.7,121z\"/>\t<path id=\"XMLID_78_\" style=\"fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;\" d=\"M135.7,26.8c0-2.8,0-5.5,0-8.4\t\tc-2.9,0-5.7,0-8.5,0c-3.1,0-4-0.9-4-4.1c0-0.9-0.1-1.8,0-2.7c0.2-1.7,1.3-2.8,3.1-2.8c9.7,0,19.5,0,29.2,0c1.6,0,2.8,1.1,3,2.8\t\tc0.1,1.3,0.1,2.7,0,4c-0.1,1.7-1.3,2.8-3.1,2.8c-2.6,0-5.2,0-7.7,0c-0.5,0-1.1,0-1.7,0.1c0,2.8,0,5.5,0,8.4\t\tC142.4,26.8,139.2,26.8,135.7,26.8z\"/>\t<path id=\"XMLID_77_\" style=\"fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;\" d=\"M108.8,36.7c-4.2,4.3-8.3,8.4-12.3,12.5\t\tc-1.8-1.7-3.9-3.6-5.9-5.7c-1.4-1.5-1.1-3.9,0.3-5.4c2.1-2.2,4.3-4.4,6.5-6.5c1.8-1.7,4.2-1.7,6,0\t\tC105.4,33.3,107.2,35.1,108.8,36.7z\"/>\t<path id=\"XMLID_76_\" style=\"fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;\" d=\"M184.9,48.9c-4.2-4.2-8.3-8.3-12.4-12.4\t\tc1.6-1.7,3.4-3.8,5.4-5.6c1.5-1.4,3.8-1.2,5.3,0.2c2.3,2.2,4.6,4.4,6.7,6.7c1.6,1.7,1.5,4,0,5.8c-0.2,0.2-0.4,0.4-0.6,0.6\t\tC187.8,46,186.3,47.6,184.9,48.9z\"/>\t<path id=\"XMLID_86_\" style=\"fill:#00AEEF;stroke:#000000;stroke-miterlimit:10;\" d=\"M140.7,121c-22.7-0.2-40.5-18.3-40.3-40.9\t\tc0.2-22.1,18.6-40.2,40.6-39.9c22.6,0.3,40.5,18.4,40.2,41C181,103.1,162.6,121.2,140.7,121z M156.4,111.5\t\tc14.8-7.4,23.1-25.2,17-42.4c-2.9-8.3-8.4-14.7-16.2-18.9c-5.1-2.8-10.5-4.2-16.3-4.2c0,0.4-0.1,0.6-0.1,0.8c0,11,0,22,0,33.1\t\tc0,0.6,0.2,1.3,0.5,1.8c4.3,8.5,8.6,17,12.9,25.5C154.9,108.6,155.6,110,156.4,111.5z M106.1,82.2c3.8,0,7.6,0,11.2,0\t\tc0-1.2,0-2.3,0-3.3c-3.8,0-7.5,0-11.2,0C106.1,80.1,106.1,81.1,106.1,82.2z M139.2,103.9c0,3.8,0,7.5,0,11.2c1.2,0,2.2,0,3.3,0\t\tc0-3.8,0-7.5,0-11.2C141.3,103.9,140.3,103.9,139.2,103.9z\"/>\t<path id=\"XMLID_71_\" d=\"M156.4,111.5c-0.8-1.5-1.5-2.9-2.2-4.3c-4.3-8.5-8.6-17-12.9-25.5c-0.3-0.6-0.5-1.2-0.5-1.8\t\tc0-11,0-22,0-33.1c0-0.2,0-0.4,0.1-0.8c5.8-0.1,11.3,1.4,16.3,4.2c7.8,4.3,13.2,10.6,16.2,18.9C179.5,86.3,171.2,104,156.4,111.5z\"\t\t/>\t<path id=\"XMLID_70_\" d=\"M106.1,82.2c0-1.2,0-2.2,0-3.3c3.7,0,7.4,0,11.2,0c0,1.1,0,2.1,0,3.3C113.7,82.2,110,82.2,106.1,82.2z\"/>\t<path id=\"XMLID_69_\" d=\"M139.2,103.9c1.1,0,2.1,0,3.3,0c0,3.7,0,7.4,0,11.2c-1,0-2.1,0-3.3,0C139.2,111.4,139.2,107.7,139.2,103.9z\t\t\"/></g></svg>";
                break;
                case "POSSEX":
                    // POSSEX draws three white boxes, 88.8, 54 and 37.5 high, over the background,
                    // labelled 1°, 2° and 3°, each in its own group.
                    xml = "<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\t viewBox=\"0 0 276 140\" style=\"enable-background:new 0 0 276 140;\" xml:space=\"preserve\"><g id=\"Livello_1\">\t<path id=\"XMLID_218_\" style=\"fill:#2A2D7C;stroke:#000000;stroke-miterlimit:10;\" d=\"M264,140H12c-6.6,0-12-5.4-12-12V12\t\tC0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z\"/></g><g id=\"_x31_\">\t<rect id=\"XMLID_1_\" x=\"96.5\" y=\"26.5\" style=\"fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;\" width=\"85\" height=\"88.8\"/>\t<text id=\"XMLID_2_\" transform=\"matrix(1 0 0 1 114.4994 79.5195)\" style=\"font-family:'ArialNarrow-Bold'; font-size:69.1766px;\">1°</text></g><g id=\"_x32_\">\t<rect id=\"XMLID_5_\" x=\"11.5\" y=\"61.3\" style=\"fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;\" width=\"85\" height=\"54\"/>\t<text id=\"XMLID_4_\" transform=\"matrix(1 0 0 1 39.9995 102.2696)\" style=\"font-family:'ArialNarrow-Bold'; font-size:52.2364px;\">2°</text></g><g id=\"_x33_\">\t<rect id=\"XMLID_3_\" x=\"181.5\" y=\"77.8\" style=\"fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;\" width=\"85\" height=\"37.5\"/>\t<text id=\"XMLID_6_\" transform=\"matrix(1 0 0 1 211.1006 112.7451)\" style=\"font-family:'ArialNarrow-Bold'; font-size:38.3908px;\">3°</text></g></svg>";
                break;
                case "ICONCOUNTER":
                    // ICONCOUNTER nests four white paths in two groups over the background.
                    xml = "<svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\t viewBox=\"0 0 276 140\" style=\"enable-background:new 0 0 276 140;\" xml:space=\"preserve\"><g id=\"Livello_1\">\t<path id=\"XMLID_218_\" style=\"fill:#2D317B;stroke:#010101;stroke-miterlimit:10;\" d=\"M264,140H12c-6.6,0-12-5.4-12-12V12\t\tC0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z\"/></g><g id=\"Livello_2\">\t<g id=\"XMLID_1_\">\t\t<path id=\"XMLID_45_\" style=\"fill:#FFFFFF;\" d=\"M119.9,96c-7.6-1.4-9.3-6.4-9.2-13.2c0.3-12.1,0-24.2,0.1-36.2c0-6.1,2.6-9,8.6-9.1\t\t\tc10.6-0.2,21.2-0.2,31.8,0c5.9,0.1,8.4,2.9,8.4,8.7c0,12.6,0,25.2,0,37.7c0,7.5-1.5,9.6-9,12.3c0,6.7,0.1,13.6,0,20.5\t\t\tc0,3.3-0.2,6.6-0.6,9.9c-0.5,3.9-2.9,6.2-6.9,6.4c-4,0.2-7.9,0.4-11.9,0.3c-8.7-0.2-11.2-2.7-11.2-11.4\t\t\tC119.9,113.4,119.9,104.8,119.9,96z\"/>\t\t<path id=\"XMLID_44_\" style=\"fill:#FFFFFF;\" d=\"M82,42.4c3.6,0,6.9-0.1,10.3,0c6.8,0.2,8.8,2.2,8.8,9c0,10.6,0.3,21.2-0.2,31.7\t\t\tc-0.1,2.6-2.1,6.2-4.3,7.5c-2.7,1.5-3.3,3-3.3,5.7c0.1,6.4,0.1,12.9-0.1,19.3c-0.1,5.3-2.3,7.4-7.6,7.6c-3.1,0.1-6.3,0.1-9.4,0\t\t\tc-6.4-0.2-8.5-2.3-8.7-8.8c-0.2-6.3,0.1-12.6-0.3-18.8c-0.1-1.6-1.9-3.1-2.9-4.7c-1.4-2.3-3.9-4.7-4-7.1\t\t\tc-0.4-11.2-0.2-22.5-0.2-33.7c0-5.4,2-7.4,7.4-7.7c3.7-0.2,7.5-0.3,11.2-0.5c0.1,0,0.1-0.3,0.4-1c-5.6-2.1-10.8-5.1-10.8-12\t\t\tc0-2.7,1.3-5.9,3-8.1c4.2-5.4,12.6-5.5,17.6-0.7c3.2,3.1,4.9,9,2.4,12.7C89.3,36.3,85.7,38.8,82,42.4z\"/>\t\t<path id=\"XMLID_43_\" style=\"fill:#FFFFFF;\" d=\"M188.8,40.9c-5.1-2.2-10.6-4.5-10.5-10.9c0-3.1,0.9-6.7,2.7-9.1\t\t\tc4.2-5.7,13.1-5.7,17.9-0.5c3.5,3.7,5,8.4,2.2,12.7c-2.2,3.4-6,5.9-9.9,9.4c3.3,0,6.3,0,9.3,0c8.2,0.2,9.9,1.8,9.9,9.8\t\t\tc0,10.1-0.2,20.2,0.1,30.3c0.1,4.2-1.5,6.8-5.1,8.7c-1.2,0.6-2.4,2.5-2.4,3.9c-0.3,6.6-0.1,13.2-0.2,19.8c-0.1,5.8-2.4,8-8.2,8.2\t\t\tc-16.9,0.7-17.3,0.3-17.3-16.5c0-2.5,0-5,0-7.4c0-3.8,1-7.8-4.5-9.5c-1.5-0.5-3-4-3-6.2c-0.3-11.2-0.2-22.5-0.2-33.7\t\t\tc0-4.4,2.3-6.8,6.6-7.1c4-0.3,8.1-0.1,12.1-0.1C188.4,42.1,188.6,41.5,188.8,40.9z\"/>\t\t<path id=\"XMLID_42_\" style=\"fill:#FFFFFF;\" d=\"M135.2,6.6c8,0,14.5,6,14.6,13.8c0.1,7.9-6.6,14.4-14.7,14.3\t\t\tc-7.9-0.1-14.4-6.4-14.3-14.1C120.9,12.8,127.2,6.6,135.2,6.6z\"/>\t</g></g></svg>";
                break;
                case "MAP":
                    // MAP and GPS each add one white path over the background. Unlike POSSEX and
                    // ICONCOUNTER, their background path sits directly under the root svg element
                    // rather than inside a group.
                    xml = "<svg version=\"1.1\" id=\"Livello_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\t viewBox=\"0 0 276 140\" style=\"enable-background:new 0 0 276 140;\" xml:space=\"preserve\"><path id=\"XMLID_218_\" style=\"fill:#2A2D7C;stroke:#000000;stroke-miterlimit:10;\" d=\"M264,140H12c-6.6,0-12-5.4-12-12V12\tC0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z\"/><path id=\"XMLID_30_\" style=\"fill:#FFFFFF;\" d=\"M136,126.2C102.7,78,96.6,73.1,96.6,55.4c0-24.3,19.7-43.9,43.9-43.9\ts43.9,19.7,43.9,43.9c0,17.7-6.2,22.7-39.4,70.9C142.8,129.4,138.2,129.4,136,126.2L136,126.2z M140.5,73.7\tc10.1,0,18.3-8.2,18.3-18.3S150.6,37,140.5,37c-10.1,0-18.3,8.2-18.3,18.3S130.4,73.7,140.5,73.7z\"/></svg>";
                break;
                case "GPS":
                    xml = "<svg version=\"1.1\" id=\"Livello_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\t viewBox=\"0 0 276 140\" style=\"enable-background:new 0 0 276 140;\" xml:space=\"preserve\"><path id=\"XMLID_218_\" style=\"fill:#2A2D7C;stroke:#000000;stroke-miterlimit:10;\" d=\"M264,140H12c-6.6,0-12-5.4-12-12V12\tC0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z\"/><path id=\"XMLID_1_\" style=\"fill:#FFFFFF;\" d=\"M177.3,11.2L80.5,55.9c-11.2,5.2-7.4,21.6,4.5,21.6h41v41c0,11.9,16.4,15.6,21.6,4.5\tl44.7-96.8C195.9,17.2,186.2,7.5,177.3,11.2L177.3,11.2z\"/></svg>";
                break;
                case "TACHIMETRO":
                    // TACHIMETRO is the longest markup: nine white paths in one group over the
                    // background.
                    xml = "<svg version=\"1.1\" id=\"Livello_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\t viewBox=\"0 0 276 140\" style=\"enable-background:new 0 0 276 140;\" xml:space=\"preserve\"><g id=\"Livello_1_1_\">\t<path id=\"XMLID_218_\" style=\"fill:#2B347B;stroke:#020202;stroke-miterlimit:10;\" d=\"M264,140H12c-6.6,0-12-5.4-12-12V12\t\tC0,5.4,5.4,0,12,0h252c6.6,0,12,5.4,12,12v116C276,134.6,270.6,140,264,140z\"/></g><g id=\"XMLID_1_\">\t<path id=\"XMLID_58_\" style=\"fill:#FFFFFF;\" d=\"M206.6,92.2c-1.4,5.8-2.7,11.7-4.2,17.5c-0.4,1.5-1.1,2.9-1.8,4.5\t\tc-2.8-1.4-5.4-2.6-8-3.9c11.9-30.1-1-56.2-18.6-69.1c-20.5-14.9-47.1-14.9-67.6,0c-17.6,12.8-30.6,38.9-18.6,69\t\tc-2.5,1.2-5,2.5-8.3,4.1c-1.3-4.4-2.8-8.5-3.9-12.8c-0.8-3.1-1.2-6.3-1.8-9.4c0-3.3,0-6.7,0-10c0.4-2,0.9-4,1.2-6\t\tc3.5-24.8,24.1-47.3,48.7-52.9c5.3-1.2,10.8-1.6,16.2-2.4c0.2,0,0.4,0,0.6,0c3.4,0.4,6.8,0.6,10.2,1.2\t\tc25.9,4.7,43.3,19.6,52.2,44.3c1.8,5.1,2.5,10.6,3.7,15.9C206.6,85.5,206.6,88.9,206.6,92.2z\"/>\t<path id=\"XMLID_55_\" style=\"fill:#FFFFFF;\" d=\"M139.9,125.2c-4.1-0.7-7.8-2.1-10.6-5.5c-4.5-5.6-4-14.9,1.7-19.2\t\tc2.3-1.7,3.1-3.7,3.6-6.2c1.8-11.2,3.7-22.5,5.6-34.2c2.1,12.5,4.1,24.5,6.2,36.5c0.2,0.9,0.7,2.1,1.4,2.6\t\tc5.4,3.7,7.3,8.9,5.9,15.1c-1.4,6.2-5.7,9.8-12.1,10.6c-0.4,0-0.7,0.3-1.1,0.4C140.3,125.2,140.1,125.2,139.9,125.2z\"/>\t<path id=\"XMLID_54_\" style=\"fill:#FFFFFF;\" d=\"M116.9,63c-3.7-5.2-7.3-10-10.9-15.1c2.6-1.9,4.8-3.5,7.3-5.3c3.6,5,7.2,9.8,10.9,15\t\tC121.8,59.4,119.5,61.1,116.9,63z\"/>\t<path id=\"XMLID_53_\" style=\"fill:#FFFFFF;\" d=\"M174.5,47.9c-3.7,5.1-7.2,9.9-10.9,15c-2.4-1.7-4.8-3.4-7.4-5.3\t\tc3.7-5.1,7.3-10,10.9-15C169.6,44.4,171.9,46,174.5,47.9z\"/>\t<path id=\"XMLID_52_\" style=\"fill:#FFFFFF;\" d=\"M89.4,99.1c6-1.9,11.6-3.8,17.6-5.7c0.9,2.9,1.8,5.6,2.8,8.6\t\tc-5.4,1.8-10.8,3.7-16.2,5.3c-0.5,0.2-1.7-0.7-1.9-1.3C90.8,103.9,90.2,101.6,89.4,99.1z\"/>\t<path id=\"XMLID_51_\" style=\"fill:#FFFFFF;\" d=\"M170.6,102c1-3,1.9-5.7,2.8-8.6c5.9,1.9,11.6,3.7,17.6,5.7c-0.8,2.5-1.4,4.9-2.3,7.2\t\tc-0.2,0.5-1.7,1-2.4,0.8C181.2,105.5,176.1,103.8,170.6,102z\"/>\t<path id=\"XMLID_50_\" style=\"fill:#FFFFFF;\" d=\"M170.7,72.7c5.9-1.9,11.6-3.8,17.6-5.7c1,2.8,1.9,5.6,2.9,8.5\t\tc-5.4,1.8-10.7,3.6-16.1,5.3c-0.5,0.2-1.8-0.6-2-1.2C172.1,77.5,171.5,75.2,170.7,72.7z\"/>\t<path id=\"XMLID_49_\" style=\"fill:#FFFFFF;\" d=\"M109.8,72.7c-1,3-1.8,5.6-2.8,8.6c-6-1.9-11.8-3.8-17.7-5.7c1-2.9,1.9-5.7,2.8-8.6\t\tC98.1,68.9,103.9,70.8,109.8,72.7z\"/>\t<path id=\"XMLID_48_\" style=\"fill:#FFFFFF;\" d=\"M144.5,53.8c-2.9,0-5.6,0-8.5,0c0-6,0-12,0-18.1c2.8,0,5.6,0,8.5,0\t\tC144.5,41.6,144.5,47.5,144.5,53.8z\"/></g></svg>";
                break;
            }

            // Only a non-empty string reaches the library call, so FromSvgString is never asked to
            // parse empty markup. The single-argument overload applies the library's default size
            // and canvas settings.
            if (!string.IsNullOrEmpty(xml)) {
                return SvgImageSource.FromSvgString(xml);
            }

            // Reached only when the key matched no case. Callers receive null rather than a blank
            // image and must check for it before using the result.
            return null;
        }
        /// <summary>
        /// Returns markup, not an image. The bib value is concatenated between the text tags of a
        /// fixed template, so createImage("42") yields an SVG whose text element reads 42. The
        /// template uses a 100 by 50.9 viewBox offset to 133, 437.1, with a white body and two
        /// coloured bands 11.6 high at the top and bottom. Pass the result to creaImmagine to get a
        /// displayable image source. A null pettorale concatenates as an empty string, giving a
        /// badge with no number.
        /// </summary>
        [Obsolete("questo metodo è obsoleto")]
        public static string createImage(string pettorale)
        {
            // text-anchor middle centres the number on the x of the transform (174.4257). Short
            // and long bibs therefore spread evenly around that point instead of growing only to
            // the right.
            return "<svg version=\"1.1\" id=\"Livello_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\"\t viewBox=\"133 437.1 100 50.9\" style=\"enable-background:new 133 437.1 100 50.9;\" xml:space=\"preserve\"><rect id=\"XMLID_1_\" x=\"133\" y=\"437.1\" style=\"fill:#FFFFFF;stroke:#000000;stroke-miterlimit:10;\" width=\"100\" height=\"50.9\"/><rect id=\"XMLID_2_\" x=\"133\" y=\"437.1\" style=\"fill:#8391C8;stroke:#000000;stroke-miterlimit:10;\" width=\"100\" height=\"11.6\"/><rect id=\"XMLID_3_\" x=\"133\" y=\"476.5\" style=\"fill:#8391C8;stroke:#000000;stroke-miterlimit:10;\" width=\"100\" height=\"11.6\"/><text  text-anchor=\"middle\" id=\"XMLID_4_\" transform=\"matrix(1 0 0 1 174.4257 475.143)\" style=\"font-family:'MyriadPro-Regular'; font-size:33.4262px;\">" + pettorale + "</text></svg>";
        }

        /// <summary>
        /// Not marked Obsolete, so this is the one member here that compiles without a warning. It
        /// accepts any SVG string, including the output of createImage, and unlike findIcon it does
        /// not screen out empty input before calling the library.
        /// </summary>
        public static SvgImageSource creaImmagine(string svgString)
        {
            // The explicit arguments are zero vector width and height, canvas fitting enabled and
            // no string-replacement map.
            return SvgImageSource.FromSvgString(svgString, 0, 0, true, null);
        }
    }
}

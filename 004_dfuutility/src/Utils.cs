/*
 * Turns localized resource text into label content and hashes byte arrays. UpdateLabel first
 * substitutes placeholders and line breaks, then strips one embedded <a href> tag. It registers
 * that tag's target and text span as a clickable area on a LinkLabel. ComputeSha256Hash supplies
 * the digest Program compares before loading an embedded library.
 */
namespace dfu_utility {
    using System.Security.Cryptography;
    using System.Windows.Forms;

    internal class Utils {
        /// <summary>
        /// Holds a link target plus the start position and length of its clickable text, in the
        /// form LinkLabel.Links.Add takes.
        /// </summary>
        public class LinkData {
            public LinkData(string link, int pos, int len) {
                this.link = link;
                Pos = pos;
                Len = len;
            }

            public string Link {
                get => link;
                set => link = value;
            }

            public int Pos {
                get => pos;
                set => pos = value;
            }

            public int Len {
                get => len;
                set => len = value;
            }

            private string link;
            private int pos;
            private int len;
        }

        public static string ParseResourceString(string res) {
            // Replacements run in sequence. The literal two-character sequence backslash-n becomes
            // CRLF, so resource text can encode line breaks.
            return res.Replace("%%REALTEK_DFU_PACKAGE_VERSION%%", Program.REALTEK_DFU_PACKAGE_VERSION).Replace("%%HOLTEK_DFU_PACKAGE_VERSION%%", Program.HOLTEK_DFU_PACKAGE_VERSION).Replace("%%MIDGAR_DFU_PACKAGE_VERSION%%", Program.MIDGAR_DFU_PACKAGE_VERSION).Replace("%%DFU_PRODUCT_NAME%%", Program.DFU_PRODUCT_NAME).Replace("\\n", "\r\n");
        }

        public static System.Tuple<string, LinkData> ParseResourceLink(string res) {
            // The URL must be wrapped in doubled quotes. The greedy groups mean two links in one
            // string match from the first href to the last </a>.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("<a href=\"\"(.*)\"\">(.*)</a>");
            System.Text.RegularExpressions.Match m = re.Match(res);
            if (!m.Success) {
                // Without a link, the text is returned unchanged with an empty, zero-length link.
                return new System.Tuple<string, LinkData>(res, new LinkData("", 0, 0));
            }

            System.Text.RegularExpressions.GroupCollection group = m.Groups;
            string link = group[1].Value;
            string text = group[2].Value;
            // The link text starts where "<a" stood once the tags are removed. For example, Go <a
            // href=""u"">here</a> gives "Go here", Pos 3, Len 4.
            return new System.Tuple<string, LinkData>(res.Replace("<a href=\"\"" + link + "\"\">", "").Replace("<a href=\"\"\"\">", "").Replace("</a>", ""), new LinkData(link, group[0].Index, text.Length));
        }

        public static void UpdateLabel(LinkLabel linkLabel, string resource) {
            // Clearing first removes links left by an earlier call.
            linkLabel.Links.Clear();
            string text = ParseResourceString(resource);
            // Only a single link area is added, taken from the regex match.
            if (text.Contains("<a href")) {
                System.Tuple<string, LinkData> result = ParseResourceLink(text);
                text = result.Item1;
                linkLabel.Links.Add(result.Item2.Pos, result.Item2.Len, result.Item2.Link);
            }

            linkLabel.Text = text;
        }

        public static byte[] ComputeSha256Hash(byte[] rawData) {
            using (SHA256 sha256 = SHA256.Create()) {
                return sha256.ComputeHash(rawData);
            }
        }
    }
}

// Stand-in for the document formats of DevExpress's XtraRichEdit (DevExpress is not served here):
// loads a file into the RichEditControl's RichTextBox and saves the box to a file, one paragraph
// per line of its text.
// - PlainText: UTF-8 text. Rtf: RichTextBox.LoadFile/SaveFile.
// - Doc (Word 97-2003): no served package writes it, so a .doc is written and read as RTF, which
//   Word opens under that name.
// - Html: a page with one <p> per line; read by dropping the head and tags and decoding entities.
// - Mht: that page as the single text/html part of a MIME multipart/related file (8bit); read back
//   from its HTML part (8bit, quoted-printable or base64).
// - OpenXml (.docx): handed on to NPOI 2.7.2's XWPFDocument (checked to load and work under Mono).
// - WordML (Word 2003 XML) and OpenDocument (.odt): written by hand (w:wordDocument/w:body/w:p/w:r/w:t;
//   a zip of mimetype, stored first, content.xml with text:p and META-INF/manifest.xml, written with
//   SharpZipLib as Mono's ZipArchive cannot store an entry), read back by collecting each paragraph's text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.XWPF.UserModel;

namespace DevExpress.XtraRichEdit
{
    static class DocumentFormats
    {
        internal const string Filter = "All Supported Files|*.tmq;*.tmb;*.txt;*.rtf;*.doc;*.htm;*.html;*.mht;*.docx;*.xml;*.odt|All Files (*.*)|*.*";
        static readonly Encoding Utf8 = new UTF8Encoding(false);
        static readonly XNamespace W = "http://schemas.microsoft.com/office/word/2003/wordml";
        static readonly XNamespace Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        static readonly XNamespace Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        static readonly XNamespace Manifest = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";
        const RegexOptions IgnoreCase = RegexOptions.IgnoreCase;

        internal static DocumentFormat FromExtension(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".tmq": case ".tmb": case ".txt": return DocumentFormat.PlainText;
                case ".rtf": return DocumentFormat.Rtf;
                case ".doc": return DocumentFormat.Doc;
                case ".htm": case ".html": return DocumentFormat.Html;
                case ".mht": return DocumentFormat.Mht;
                case ".docx": return DocumentFormat.OpenXml;
                case ".xml": return DocumentFormat.WordML;
                case ".odt": return DocumentFormat.OpenDocument;
                default: return DocumentFormat.Undefined;
            }
        }

        internal static void Load(RichTextBox box, string fileName, DocumentFormat format)
        {
            if (format == DocumentFormat.Rtf || format == DocumentFormat.Doc)
            {
                box.LoadFile(fileName, RichTextBoxStreamType.RichText);
                // Mono's RichTextBox reads the mark ending the last paragraph as one more line break.
                if (box.Text.EndsWith("\n"))
                {
                    box.Select(box.TextLength - 1, 1);
                    box.SelectedText = "";
                }
                return;
            }
            // Every format except RTF and Doc ends up as plain text here, so bold, fonts, colours,
            // tables and images in the file are lost on load, unlike DevExpress, which imports
            // formatting from HTML, DOCX, WordML and ODT.
            box.Text = Read(fileName, format);
        }

        static string Read(string fileName, DocumentFormat format)
        {
            switch (format)
            {
                case DocumentFormat.PlainText:
                    return File.ReadAllText(fileName, Utf8);
                case DocumentFormat.Html:
                    return FromHtml(File.ReadAllText(fileName, Utf8));
                case DocumentFormat.Mht:
                    return FromHtml(HtmlPart(File.ReadAllText(fileName, Utf8)));
                case DocumentFormat.OpenXml:
                    using (FileStream stream = File.OpenRead(fileName))
                        return Join(new XWPFDocument(stream).Paragraphs.Select(p => p.Text));
                case DocumentFormat.WordML:
                    return Join(XDocument.Load(fileName, LoadOptions.PreserveWhitespace).Descendants(W + "p")
                        .Select(p => string.Concat(p.Descendants(W + "t").Select(t => t.Value))));
                case DocumentFormat.OpenDocument:
                    using (ZipFile zip = new ZipFile(fileName))
                    using (Stream content = zip.GetInputStream(zip.GetEntry("content.xml")))
                        return Join(XDocument.Load(content, LoadOptions.PreserveWhitespace).Descendants()
                            .Where(e => e.Name == Text + "p" || e.Name == Text + "h").Select(OdtText));
                default:
                    throw new NotSupportedException("Cannot load a document in the format " + format + ".");
            }
        }

        internal static void Save(RichTextBox box, string fileName, DocumentFormat format)
        {
            // The HTML, MHT, DOCX, WordML and ODT writers below take only these lines of plain
            // text, one paragraph each with a single unformatted run, so the box's character
            // formatting is lost on save, unlike DevExpress, whose exporters keep it.
            IEnumerable<string> lines = box.Text.Split('\n').Select(line => line.TrimEnd('\r'));
            switch (format)
            {
                case DocumentFormat.PlainText:
                    File.WriteAllText(fileName, box.Text, Utf8);
                    break;
                case DocumentFormat.Rtf:
                case DocumentFormat.Doc:
                    box.SaveFile(fileName, RichTextBoxStreamType.RichText);
                    break;
                case DocumentFormat.Html:
                    File.WriteAllText(fileName, ToHtml(lines, fileName), Utf8);
                    break;
                case DocumentFormat.Mht:
                    File.WriteAllText(fileName, ToMht(ToHtml(lines, fileName)), Utf8);
                    break;
                case DocumentFormat.OpenXml:
                    XWPFDocument docx = new XWPFDocument();
                    foreach (string line in lines)
                        docx.CreateParagraph().CreateRun().SetText(line);
                    using (FileStream stream = File.Create(fileName))
                        docx.Write(stream);
                    break;
                case DocumentFormat.WordML:
                    new XDocument(new XProcessingInstruction("mso-application", "progid=\"Word.Document\""),
                        new XElement(W + "wordDocument", new XAttribute(XNamespace.Xmlns + "w", W.NamespaceName),
                            new XElement(W + "body", lines.Select(line => new XElement(W + "p", new XElement(W + "r",
                                new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), line)))))))
                        .Save(fileName);
                    break;
                case DocumentFormat.OpenDocument:
                    SaveOdt(fileName, lines);
                    break;
                default:
                    throw new NotSupportedException("Cannot save a document in the format " + format + ".");
            }
        }

        static string Join(IEnumerable<string> paragraphs)
        {
            return string.Join("\n", paragraphs);
        }

        static string ToHtml(IEnumerable<string> lines, string fileName)
        {
            return "<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n<title>" + WebUtility.HtmlEncode(Path.GetFileNameWithoutExtension(fileName)) +
                "</title>\n<style>p { margin: 0; min-height: 1em; white-space: pre-wrap; }</style>\n</head>\n<body>\n" +
                string.Concat(lines.Select(line => "<p>" + WebUtility.HtmlEncode(line) + "</p>\n")) + "</body>\n</html>\n";
        }

        static string FromHtml(string html)
        {
            html = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | IgnoreCase);
            html = Regex.Replace(html, @"\r?\n", "");
            html = Regex.Replace(html, @"<br\s*/?>|</(p|div|h[1-6]|li|tr|pre)\s*>", "\n", IgnoreCase);
            html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
            return html.EndsWith("\n") ? html.Substring(0, html.Length - 1) : html;
        }

        static string ToMht(string html)
        {
            string boundary = "----=_NextPart_" + Guid.NewGuid().ToString("N");
            return "MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"" + boundary + "\"; type=\"text/html\"\r\n\r\n--" + boundary +
                "\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: 8bit\r\nContent-Location: file:///index.htm\r\n\r\n" +
                html.Replace("\n", "\r\n") + "\r\n--" + boundary + "--\r\n";
        }

        static string HtmlPart(string mht)
        {
            string boundary = Regex.Match(mht, "boundary=\"?([^\";\r\n]+)", IgnoreCase).Groups[1].Value;
            foreach (string part in mht.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                string[] headersAndBody = Regex.Split(part.TrimStart('\r', '\n'), @"\r?\n\r?\n");
                if (headersAndBody.Length < 2 || !Regex.IsMatch(headersAndBody[0], @"Content-Type:\s*text/html", IgnoreCase))
                    continue;
                string body = string.Join("\r\n\r\n", headersAndBody.Skip(1));
                string encoding = Regex.Match(headersAndBody[0], @"Content-Transfer-Encoding:\s*(\S+)", IgnoreCase).Groups[1].Value.ToLowerInvariant();
                if (encoding == "base64")
                    return Utf8.GetString(Convert.FromBase64String(body));
                if (encoding != "quoted-printable")
                    return body;
                body = Regex.Replace(body, @"=\r?\n", "");
                List<byte> bytes = new List<byte>();
                for (int i = 0; i < body.Length; i++)
                {
                    bool escaped = body[i] == '=' && i + 2 < body.Length && Uri.IsHexDigit(body[i + 1]) && Uri.IsHexDigit(body[i + 2]);
                    bytes.Add(escaped ? Convert.ToByte(body.Substring(i + 1, 2), 16) : (byte)body[i]);
                    i += escaped ? 2 : 0;
                }
                return Utf8.GetString(bytes.ToArray());
            }
            throw new FormatException("The MHT file has no HTML part.");
        }

        static void SaveOdt(string fileName, IEnumerable<string> lines)
        {
            // Mono's ZipArchive deflates even a NoCompression entry, so SharpZipLib (which NPOI brings) writes the zip.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(fileName)))
            {
                // The mimetype entry comes first and stored, so that its name can be read at a fixed offset.
                byte[] mimetype = Encoding.ASCII.GetBytes("application/vnd.oasis.opendocument.text");
                Crc32 crc = new Crc32();
                crc.Update(mimetype);
                zip.PutNextEntry(new ZipEntry("mimetype") { CompressionMethod = CompressionMethod.Stored, Size = mimetype.Length, Crc = crc.Value });
                zip.Write(mimetype, 0, mimetype.Length);
                OdtEntry(zip, "content.xml", new XElement(Office + "document-content",
                    new XAttribute(XNamespace.Xmlns + "office", Office.NamespaceName), new XAttribute(XNamespace.Xmlns + "text", Text.NamespaceName),
                    new XAttribute(Office + "version", "1.2"),
                    new XElement(Office + "body", new XElement(Office + "text", lines.Select(line => new XElement(Text + "p", OdtContent(line)))))));
                OdtEntry(zip, "META-INF/manifest.xml", new XElement(Manifest + "manifest",
                    new XAttribute(XNamespace.Xmlns + "manifest", Manifest.NamespaceName), new XAttribute(Manifest + "version", "1.2"),
                    new XElement(Manifest + "file-entry", new XAttribute(Manifest + "full-path", "/"), new XAttribute(Manifest + "version", "1.2"),
                        new XAttribute(Manifest + "media-type", "application/vnd.oasis.opendocument.text")),
                    new XElement(Manifest + "file-entry", new XAttribute(Manifest + "full-path", "content.xml"), new XAttribute(Manifest + "media-type", "text/xml"))));
            }
        }

        static void OdtEntry(ZipOutputStream zip, string name, XElement root)
        {
            zip.PutNextEntry(new ZipEntry(name));
            // Unindented, as indenting would put spaces into the paragraphs; the writer leaves the zip open.
            using (XmlWriter writer = XmlWriter.Create(zip, new XmlWriterSettings { Encoding = Utf8 }))
                new XDocument(root).Save(writer);
        }

        /// <summary>ODF collapses runs of spaces and drops leading ones, so they are written as text:s, tabs as text:tab.</summary>
        static IEnumerable<object> OdtContent(string line)
        {
            foreach (Match m in Regex.Matches(line, @"[^ \t]+| +|\t"))
            {
                if (m.Value == "\t")
                    yield return new XElement(Text + "tab");
                else if (m.Value[0] != ' ' || (m.Length == 1 && m.Index > 0))
                    yield return m.Value;
                else
                {
                    if (m.Index > 0)
                        yield return " ";
                    yield return new XElement(Text + "s", new XAttribute(Text + "c", m.Index > 0 ? m.Length - 1 : m.Length));
                }
            }
        }

        static string OdtText(XElement paragraph)
        {
            return string.Concat(paragraph.DescendantNodes().Select(node =>
                node is XText text ? text.Value
                : !(node is XElement e) ? ""
                : e.Name == Text + "s" ? new string(' ', (int?)e.Attribute(Text + "c") ?? 1)
                : e.Name == Text + "tab" ? "\t"
                : e.Name == Text + "line-break" ? "\n" : ""));
        }
    }
}

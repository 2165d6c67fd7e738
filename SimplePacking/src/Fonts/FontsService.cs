/*
 * Loads TrueType fonts from local folders into a private collection, keeps further fonts supplied
 * at runtime as byte arrays in a second collection, and turns names such as "Arial Bold" into Font
 * objects. The constructor fills the local collection and the name-to-path map once. SetKnownFont
 * adds in-memory fonts until CleanKnownFonts drops all of them. MakeFont strips style words from
 * the name and searches both collections. If that fails, FindFont shortens the name word by word
 * before falling back to a Font created by name alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SimplePacking.Fonts
{
    public class FontsService : IFontsService
    {
        private readonly PrivateFontCollection m_localFontsCollection = new PrivateFontCollection();
        private PrivateFontCollection m_remoteFontsCollection = new PrivateFontCollection();
        /// <summary>
        /// Keys are names from FileInformation.GetTtfFormatedName. When two files give the same
        /// name, the one scanned later wins, so the system folder beats the user folder, which
        /// beats the folder beside the assembly.
        /// </summary>
        private readonly IDictionary<string, string> m_fontToFileName = new Dictionary<string, string>();
        /// <summary>
        /// Data for fonts set through SetKnownFont. GetFontDataByName checks it before the files on
        /// disk.
        /// </summary>
        private readonly IDictionary<string, byte[]> m_knownFonts = new Dictionary<string, byte[]>();
        /// <summary>
        /// One pinned handle per SetKnownFont call, freed only in CleanKnownFonts.
        /// </summary>
        private readonly IList<GCHandle> m_pinnedFonts = new List<GCHandle>();

        public FontsService()
        {            
            var dir = Path.Combine(Path.GetDirectoryName(GetType().Assembly.GetName().CodeBase.Replace("file:///", string.Empty)), "Fonts");
            var files = new List<string>();
            if (Directory.Exists(dir))
            {
                files.AddRange(Directory.GetFiles(dir, "*.ttf"));
            }
            dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SimplePacking") + "\\Fonts\\";
            if(Directory.Exists(dir))
            {
                files.AddRange(Directory.GetFiles(dir, "*.ttf"));
            }
            dir = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            // Outside Windows the system Fonts folder (~/.fonts under Mono) may be missing.
            if (Directory.Exists(dir))
                files.AddRange(Directory.GetFiles(dir, "*.ttf"));
            // Each file is tried on its own. Any exception, or a test load that gives no named
            // family, just leaves that file out.
            files.Distinct().ToList().ForEach(x =>
            {
                try
                {
                    var name = FileInformation.GetTtfFormatedName(x);
                    if (!string.IsNullOrEmpty(name) && !string.IsNullOrWhiteSpace(name))
                    {                        
                        // The throwaway collection checks that GDI+ can load the file before it
                        // enters the long-lived collection, which offers no way to remove a font
                        // once added.
                        using(var pfc = new PrivateFontCollection())
                        {
                            pfc.AddFontFile(x);
                            if(pfc.Families.Length == 0 || string.IsNullOrEmpty(pfc.Families[0].Name))
                            {
                                return;
                            }
                            m_localFontsCollection.AddFontFile(x);
                            m_fontToFileName[name] = x;
                        }
                        
                    }
                }
                catch
                {
                    // PASS
                }
            });
        }
        public IList<string> FontFamilies
        {
            // Lists only fonts found on disk, sorted; fonts added through SetKnownFont are not
            // included.
            get { return m_fontToFileName.Keys.OrderBy(q => q).ToList(); }
        }

        /// <summary>
        /// Tries the exact name in both collections, then drops the last word and retries, e.g.
        /// "Arial Narrow Condensed" gives "Arial Narrow" and then "Arial". A one-word name that is
        /// still not found is handed to the Font constructor by name.
        /// </summary>
        private Font FindFont(string family, float emSize, FontStyle fontStyle)
        {
            var fam = m_localFontsCollection.Families
                .Concat(m_remoteFontsCollection.Families)
                .FirstOrDefault(x => x.Name == family);
            if (fam != null)
            {                                
                return new Font(fam, emSize, fontStyle);
            }
            var splits = family.Split(' ');
            if (splits.Length > 1)
            {
                var lst = splits[splits.Length - 1];
                family = family.Replace(lst, string.Empty).Trim();
                return FindFont(family, emSize, fontStyle);
            }
            return new Font(family, emSize, fontStyle);
        }

        public Font MakeFont(string family, float emSize)
        {
            var splits = family.Split(' ').ToList();
            // Words matching FontStyle names become style flags. "Times New Roman Bold Italic"
            // gives Bold | Italic and family "Times New Roman". Regular is zero, so it is only
            // stripped from the name. Matching is case-sensitive.
            var styles = typeof(FontStyle).GetEnumNames()
                .ToList()
                .Intersect(splits)
                .ToList();
            var fontStyle = FontStyle.Regular;
            foreach(var st in styles)
            {
                fontStyle |= (FontStyle)Enum.Parse(typeof(FontStyle), st);
                family = family.Replace(st, string.Empty);
            }
            family = family.Trim();
            var exists = m_localFontsCollection.Families
                .Concat(m_remoteFontsCollection.Families)
                .FirstOrDefault(x => x.Name == family);
            if (exists != null)
            {
                // Built from the collection's FontFamily object: a font by name alone would not be
                // looked up in the private collections.
                return new Font(exists, emSize, fontStyle);
            }
            return FindFont(family, emSize, fontStyle);            
        }

        public byte[] GetFontDataByName(string family)
        {
            if(m_knownFonts.ContainsKey(family))
            {
                return m_knownFonts[family];
            }
            // A name that is neither known nor loaded from disk makes the dictionary indexer throw
            // KeyNotFoundException.
            return File.ReadAllBytes(m_fontToFileName[family]);
        }

        public void CleanKnownFonts()
        {
            m_knownFonts.Clear();
            // The collection is disposed before the handles are freed, so it never refers to
            // unpinned memory; a fresh collection then takes its place.
            m_remoteFontsCollection.Dispose();
            foreach (var handle in m_pinnedFonts)
            {
                handle.Free();
            }
            m_pinnedFonts.Clear();
            m_remoteFontsCollection = new PrivateFontCollection();
        }

        public void SetKnownFont(string family, byte[] data)
        {
            if(m_fontToFileName.ContainsKey(family))
            {
                //Уже есть в локальном
                return;
            }
            m_knownFonts[family] = data;
            // The collection reads this memory whenever the font is drawn, so the array stays
            // pinned until CleanKnownFonts disposes of the collection.
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            m_pinnedFonts.Add(handle);
            m_remoteFontsCollection.AddMemoryFont(handle.AddrOfPinnedObject(), data.Length);
        }
    }
}

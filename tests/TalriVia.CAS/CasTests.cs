/*
 * Drives the CAS tag-list wrapper through its static API. It covers loading and unloading the
 * library, adding and reading typed tags, nested sections, text and XML dumps, binary export and
 * import, enumeration of one tag, sending and reading through an instance, and password
 * scrambling. The constructor loads the library and registers four tags for each test and Dispose
 * shuts it down, so every test must leave the start count balanced. Tag ids come from RegisterTag
 * at run time, which is why the expected dumps format them in rather than hard-code them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalriVia;
using Xunit;

namespace TalriVia.Tests
{
    // Through the wrapper against the CAS20 and kernel32 stand-ins in bin/. One class, so the tests
    // share the wrapper's static library state one after another.
    public class CasTests : IDisposable
    {
        /// <summary>
        /// Ids handed out by RegisterTag; tests pass them to the id overloads and the names to the
        /// string overloads, which look the id up.
        /// </summary>
        int str_tag, int_tag, date_tag, bin_tag;

        public CasTests()
        {
            // Asserted so that a failed load fails every test at once instead of later with null
            // references.
            Assert.True(CAS.StartUp());
            str_tag = CAS.RegisterTag("NAME", CAS_DATA_TYPE.STRING);
            int_tag = CAS.RegisterTag("COUNT", CAS_DATA_TYPE.INT);
            date_tag = CAS.RegisterTag("WHEN", CAS_DATA_TYPE.DATE_TIME);
            bin_tag = CAS.RegisterTag("BLOB", CAS_DATA_TYPE.BYTE_BLOCK);
        }

        public void Dispose()
        {
            CAS.ShutDown();
        }

        /// <summary>
        /// The odd seconds value makes the 2-second rounding visible when the date is read back as
        /// 58.
        /// </summary>
        static readonly DateTime when = new DateTime(2024, 2, 29, 13, 45, 59);
        /// <summary>
        /// The last three bytes are above 127, so the hex and base64 output also covers high bytes.
        /// </summary>
        static readonly byte[] blob = { 1, 2, 3, 250, 251, 252 };

        // COUNT=3, NAME=outer, section(NAME=first, COUNT=1, section(NAME=inner)), BLOB, WHEN,
        // section(NAME=second)
        CASTAGLIST sample()
        {
            CASTAGLIST tl = CAS.New();
            CAS.AddTag(tl, int_tag, 3);
            CAS.AddTag(tl, str_tag, "outer");
            // A section's first tag, NAME in all three here, is what GetSection matches on; a
            // section can begin by id or, as the inner one does, by name.
            CAS.BeginSection(tl, str_tag, "first");
            CAS.AddTag(tl, int_tag, 1);
            CAS.BeginSection(tl, "NAME", "inner");
            // Each EndSection closes the innermost open section, so these two close inner and then
            // first.
            CAS.EndSection(tl);
            CAS.EndSection(tl);
            CAS.AddTag(tl, bin_tag, blob);
            CAS.AddTag(tl, date_tag, when);
            CAS.BeginSection(tl, str_tag, "second");
            CAS.EndSection(tl);
            return tl;
        }

        [Fact]
        public void StartUp_is_counted_and_the_last_ShutDown_unloads()
        {
            // Start count trace: the constructor makes it 1 and this call 2, and the ShutDown
            // below brings it to 1, so New still works; the next ShutDown reaches 0 and unloads,
            // after which New throws.
            Assert.True(CAS.StartUp());
            CAS.ShutDown();
            CAS.Delete(CAS.New());                  // still loaded: one StartUp left
            CAS.ShutDown();
            Assert.Throws<NullReferenceException>(() => CAS.New());
            CAS.ShutDown();                         // more ShutDowns than StartUps: no effect
            // A library that cannot be loaded makes StartUp return false.
            Assert.False(CAS.StartUp("NO_SUCH_LIBRARY.DLL"));
            Assert.True(CAS.StartUp());             // loads again for Dispose
            // Registering and looking up by name work again after the reload.
            Assert.Equal("NAME", CAS.GetTagName(CAS.RegisterTag("NAME", CAS_DATA_TYPE.STRING)));
        }

        [Fact]
        public void Tags_read_back_in_their_type()
        {
            CASTAGLIST tl = CAS.New();
            CAS.AddTag(tl, "NAME", "Jane");
            CAS.AddTag(tl, "NAME", "Doe", true);
            CAS.AddTag(tl, "COUNT", -7);
            CAS.AddTag(tl, "WHEN", when);
            CAS.AddTag(tl, date_tag, new DateTime(1975, 1, 1));   // no DOS date before 1980: stored as 0
            CAS.AddTag(tl, "BLOB", blob);

            // The index counts occurrences of the same tag at top level, so "Jane" is 0 and "Doe"
            // is 1. A missing index gives an empty string, GetTagNumber's given default (99), or
            // null for a byte block.
            Assert.Equal("Jane", CAS.GetTag(tl, "NAME", 0));
            Assert.Equal("Doe", CAS.GetTag(tl, str_tag, 1));
            Assert.Equal(String.Empty, CAS.GetTag(tl, str_tag, 2));
            Assert.Equal(-7, CAS.GetTagNumber(tl, "COUNT", 0, 99));
            Assert.Equal(99, CAS.GetTagNumber(tl, int_tag, 1, 99));
            // GetTag turns every type into text: integers in decimal, dates in the form shown with
            // a Z suffix, and byte blocks in base64.
            Assert.Equal("-7", CAS.GetTag(tl, int_tag, 0));
            Assert.Equal("2024-02-29 13:45:58Z", CAS.GetTag(tl, "WHEN", 0));  // DOS time: 2 s steps
            // The pre-1980 date, stored as 0, reads back as an empty string.
            Assert.Equal(String.Empty, CAS.GetTag(tl, date_tag, 1));
            Assert.Equal(blob, CAS.GetByteBlockTag(tl, "BLOB", 0));
            Assert.Null(CAS.GetByteBlockTag(tl, bin_tag, 1));
            Assert.Equal(Convert.ToBase64String(blob), CAS.GetTag(tl, bin_tag, 0));
            Assert.True(CAS.ContainsTag(tl, "BLOB"));

            // Unlike GetTag, GetTagHandle takes the index before the tag id; the handle is
            // returned before the list is deleted.
            IntPtr h = CAS.GetTagHandle(tl, 1, str_tag);
            Assert.Equal(str_tag, CAS.TagIdFromHandle(h));
            Assert.Equal("Doe", CAS.GetTagFromHandle(h));
            Assert.True(CAS.ReturnTagHandle(h));
            CAS.Delete(tl);
        }

        [Theory]
        [InlineData("NAME", "abc", "abc")]
        [InlineData("COUNT", "42", "42")]
        [InlineData("WHEN", "2024-02-29 13:45:59", "2024-02-29 13:45:58Z")]
        [InlineData("BLOB", "AQID+vv8", "AQID+vv8")]
        public void AddTagUniversal_stores_by_the_tag_type(string name, string text, string read_back)
        {
            CASTAGLIST tl = CAS.New();
            // The text is parsed by the tag's registered type, so the same call stores a string, a
            // number, a date or a byte block; any result other than -1 counts as success.
            Assert.NotEqual(-1, CAS.AddTagUniversal(tl, CAS.GetTagId(name), text));
            Assert.Equal(read_back, CAS.GetTag(tl, name, 0));
            // An id one above END_SECTION's is refused with -1.
            Assert.Equal(-1, CAS.AddTagUniversal(tl, CAS.GetTagId("END_SECTION") + 1, text));
            CAS.Delete(tl);
        }

        [Fact]
        public void Sections_are_found_by_first_tag_and_removed()
        {
            CASTAGLIST tl = sample();
            Assert.Equal("outer", CAS.GetTag(tl, str_tag, 0));
            // Tags inside sections are invisible to top-level lookups, so index 1 of NAME is empty
            // even though three more NAME tags sit in sections.
            Assert.Equal(String.Empty, CAS.GetTag(tl, str_tag, 1));   // section tags are not top level

            // GetSection picks the nth section whose first tag is the one given: "first" is 0 and
            // "second" is 1. No section starts with COUNT, so the lookup by int_tag gets null.
            CASTAGLIST second = CAS.GetSection(tl, 1, "NAME");
            Assert.Equal("second", CAS.GetTag(second, str_tag, 0));
            Assert.Null(CAS.GetSection(tl, 0, int_tag));
            CASTAGLIST first = CAS.GetSection(tl, 0, str_tag);
            Assert.Equal(1, CAS.GetTagNumber(first, int_tag, 0, -1));
            // Tag id 0 matches a section whatever its first tag is, and the search stays inside
            // the given list, so "inner" is section 0 of first.
            Assert.Equal("inner", CAS.GetTag(CAS.GetSection(first, 0, 0), str_tag, 0));

            // Removing first takes it and its nested section out of the parent; "second" moves to
            // index 0, and the top-level tags stay.
            Assert.True(CAS.RemoveSection(first, true) > 0);
            Assert.Equal("second", CAS.GetTag(CAS.GetSection(tl, 0, 0), str_tag, 0));
            Assert.Null(CAS.GetSection(tl, 1, 0));
            Assert.Equal(3, CAS.GetTagNumber(tl, int_tag, 0, -1));
            CAS.Delete(tl);
        }

        [Fact]
        public void Dumps_list_tags_then_sections()
        {
            CASTAGLIST tl = sample();
            CAS.AddTag(tl, 4242, 5);                // a tag nobody registered
            // Every top-level tag is listed before any section, although "first" was begun before
            // BLOB and WHEN were added. Each nesting level adds "...", integers show decimal and
            // four-digit hex, and 279 and 280 are the ids printed for the section markers.
            string s = String.Format(
                "COUNT({0}) = 3(0003h)\nNAME({1}) = outer\nBLOB({2}) = 01 02 03 FA FB FC\n" +
                "WHEN({3}) = 2/29/2024  13:45:58\n?? Unknown Tag ?? (4242)\n" +
                "BEGIN_SECTION(279)\n...NAME({1}) = first\n...COUNT({0}) = 1(0001h)\n" +
                "...BEGIN_SECTION(279)\n......NAME({1}) = inner\n...END_SECTION(280)\nEND_SECTION(280)\n" +
                "BEGIN_SECTION(279)\n...NAME({1}) = second\nEND_SECTION(280)\n",
                int_tag, str_tag, bin_tag, date_tag);
            // Line ends are normalised so the comparison holds on any platform.
            Assert.Equal(s, CAS.DumpTagListToString(tl).Replace(Environment.NewLine, "\n"));

            // The byte-order mark is trimmed before comparing; the unregistered tag becomes an
            // empty element named after its id.
            Assert.Equal("<TAGLIST><COUNT>3(0003h)</COUNT><NAME>outer</NAME><BLOB>01 02 03 FA FB FC</BLOB>" +
                "<WHEN>2/29/2024  13:45:58</WHEN><UnknownTag_4242 /><BEGIN_SECTION><NAME>first</NAME>" +
                "<COUNT>1(0001h)</COUNT><BEGIN_SECTION><NAME>inner</NAME></BEGIN_SECTION></BEGIN_SECTION>" +
                "<BEGIN_SECTION><NAME>second</NAME></BEGIN_SECTION></TAGLIST>",
                CAS.DumpTagListToXMLString(tl).TrimStart('\uFEFF'));

            CAS.DUMP_OPTIONS o = new CAS.DUMP_OPTIONS();
            // no_debug writes raw values: 3 without hex, the blob in base64 and the date as a
            // number. With xml_first_tag_is_document, the first tag's value becomes text in the
            // root element, which is named by the "FAX" argument. exclude_tags drops NAME and 4242
            // at every depth, which leaves the inner section empty.
            o.no_debug = true;
            o.xml_first_tag_is_document = true;
            o.exclude_tags = new int[] { str_tag, 4242 };
            Assert.Equal("<FAX>3<BLOB>AQID+vv8</BLOB><WHEN>1709214358000</WHEN><BEGIN_SECTION>" +
                "<COUNT>1</COUNT><BEGIN_SECTION /></BEGIN_SECTION><BEGIN_SECTION /></FAX>",
                CAS.DumpTagListToXMLString(tl, "FAX", ref o).TrimStart('\uFEFF'));
            CAS.Delete(tl);
        }

        [Fact]
        public void Binary_export_imports_back()
        {
            CASTAGLIST tl = sample();
            CAS.AddTag(tl, str_tag, "");            // 1 byte
            CAS.AddTag(tl, str_tag, "a");           // 2 bytes
            CAS.AddTag(tl, int_tag);                // no data
            MemoryStream ms = new MemoryStream();
            CAS.ExportBinaryTaglist(tl, new BinaryWriter(ms));
            byte[] exported = ms.ToArray();

            CASTAGLIST back = CAS.ImportBinaryTaglist(new BinaryReader(new MemoryStream(exported)));
            // Tag lists have no equality, so round trips are compared through their text dumps;
            // OldBufferToTaglist must read the same bytes that ImportBinaryTaglist reads.
            Assert.Equal(CAS.DumpTagListToString(tl), CAS.DumpTagListToString(back));
            CASTAGLIST old = CAS.OldBufferToTaglist(exported);
            Assert.Equal(CAS.DumpTagListToString(tl), CAS.DumpTagListToString(old));

            // Flipping one bit of the first byte makes both readers reject the buffer and return
            // null.
            exported[0] ^= 1;
            Assert.Null(CAS.ImportBinaryTaglist(new BinaryReader(new MemoryStream(exported))));
            Assert.Null(CAS.OldBufferToTaglist(exported));
            CAS.Delete(tl);
            CAS.Delete(back);
            CAS.Delete(old);
        }

        [Fact]
        public void GET_ALL_SAME_TAG_enumerates_one_tag_outside_sections()
        {
            CASTAGLIST tl = sample();
            CAS.AddTag(tl, str_tag, "last");
            CAS.AddTag(tl, int_tag, 8);
            // Only top-level occurrences are enumerated, in the order they were added, as the same
            // text GetTag gives; NAME tags inside sections are skipped, and a tag never added
            // yields nothing.
            Assert.Equal(new[] { "outer", "last" }, new List<string>(new CAS.GET_ALL_SAME_TAG(tl, str_tag)));
            Assert.Equal(new[] { "3", "8" }, new List<string>(new CAS.GET_ALL_SAME_TAG(tl, int_tag)));
            Assert.Equal(new[] { "2024-02-29 13:45:58Z" }, new List<string>(new CAS.GET_ALL_SAME_TAG(tl, date_tag)));
            Assert.Empty(new List<string>(new CAS.GET_ALL_SAME_TAG(tl, 4242)));
            CAS.Delete(tl);
        }

        [Fact]
        public void Read_hands_back_what_the_instance_sent()
        {
            CASINSTANCE inst = CAS.Open();
            CASTAGLIST tl = sample();
            // The list is deleted right after Send, and Read is still expected to return its tags
            // and sections.
            CAS.Send(inst, tl);
            CAS.Delete(tl);
            CASTAGLIST read = CAS.Read(inst);
            Assert.Equal("outer", CAS.GetTag(read, str_tag, 0));
            Assert.Equal("second", CAS.GetTag(CAS.GetSection(read, 1, str_tag), str_tag, 0));
            // Once the one sent list has been read, Read returns null; Close then returns 0.
            Assert.Null(CAS.Read(inst));
            Assert.Equal(0, CAS.Close(inst));
            CAS.Delete(read);
        }

        [Theory]
        [InlineData(null, "")]
        [InlineData("secret", "$#66VV1 SB1 mYKxgVE4#2!TC2!n]Ly")]
        [InlineData("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx", ",>-<KZixYhw(7FU ?.=L[jyJix)8GV!")]
        public void ScrambleToNonUnicode_pads_or_cuts_to_31_printable_chars(string password, string scrambled)
        {
            // The expected texts are fixed outputs: null gives an empty string, and a short
            // password is padded and a 40-character one cut, both to 31 characters.
            Assert.Equal(scrambled, CAS.ScrambleToNonUnicode(password));
        }
    }
}

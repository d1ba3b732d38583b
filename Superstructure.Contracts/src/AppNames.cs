using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// The name strings the schema actually stores — the grades a model's steel, the
/// families and sizes its sections name — and where they're read from. The section finder
/// and the material picker offer exactly these, so every name they hand back is one a
/// model carries rather than one somebody typed. The member inspector reads
/// naming, not names — its grade already is a row the schema stores — so its pickers stay
/// as they are.
/// <para>
/// The glossary is the source when it's there: a loaded <see cref="PropertyTables"/>
/// carries those names and asks the model for nothing. Off-line — the model can't answer
/// — the names come from here, as <i>data</i> rather than
/// a hard-coded list (think "no configs in code"): <see cref="StoredGrades"/> is a plain
/// declarative table right here, exported out of the pinned <c>real_model.mwm</c>'s
/// section names and material grades (as <c>extraction/export-stub-seed.mjs</c> does for
/// the element styles), and <see cref="StoredCatalogue"/> is its full steel catalogue,
/// generated from those pinned names by <c>extraction/export-stored-catalogue.mjs</c>. A
/// size off that list just stays a free-typed box (the inspector's rule), so the data is
/// as conservative as the old hard-coded lists already were.
/// </para>
/// </summary>
public static class AppNames
{
    /// <summary>The grades the stored model puts under each material — what old is
    /// <c>GRADES.md</c>'s table, now the data the named file carries.</summary>
    static readonly (MaterialKind Kind, string[] Grades)[] StoredGrades =
    {
        (MaterialKind.Steel, new[] { "S235", "S275", "S355", "S420", "S450", "S460" }),
        (MaterialKind.Concrete, new[] {
            "C12/15", "C16/20", "C20/25", "C25/30", "C28/35", "C30/37", "C32/40", "C35/45",
            "C40/50", "C45/55", "C50/60", "C55/67", "C60/75", "C70/85", "C80/95", "C90/105" }),
        (MaterialKind.Timber, new[] { "C24", "C30", "GL24h", "GL28h", "GL32h" }),
    };

    /// <summary>
    /// The section catalogue off-line, family by family — every family the stored model
    /// holds, in the model's own order, with every size each holds the section for exactly
    /// once (a tube appearing under both its open and its a-compensated range keeps the
    /// first). Data, not code: every name is exported out of the pinned
    /// <c>real_model.mwm</c>'s section names, the same way the element-style catalogue is
    /// (<c>extraction/export-stub-seed.mjs</c>), but the whole of it — every family the
    /// model holds, steel and everything else — is generated <c>scripts/build-bundled-seed-bank.mjs</c>
    /// edits. The Grasshopper side cannot reference that script's seed files (its bundled
    /// <c>.gha</c>'s build works off the checkout alone), so this declarative table is the
    /// plugin's own off-line fallback rather than a seed read at run time.
    /// </summary>
    static readonly (string Family, string[] Sizes)[] StoredCatalogue =
    {
        ("IPE AA", new[] { "IPE AA 80", "IPE AA 100", "IPE AA 120", "IPE AA 140", "IPE AA 160", "IPE AA 180", "IPE AA 200", "IPE AA 220", "IPE AA 240" }),
        ("IPE A", new[] { "IPE A 80", "IPE A 100", "IPE A 120", "IPE A 140", "IPE A 160", "IPE A 180", "IPE A 200", "IPE A 220", "IPE A 240", "IPE A 270", "IPE A 300", "IPE A 330", "IPE A 360", "IPE A 400", "IPE A 450", "IPE A 500", "IPE A 550", "IPE A 600" }),
        ("IPE", new[] { "IPE 80", "IPE 100", "IPE 120", "IPE 140", "IPE 160", "IPE 180", "IPE 200", "IPE 220", "IPE 240", "IPE 270", "IPE 300", "IPE 330", "IPE 360", "IPE 400", "IPE 450", "IPE 500", "IPE 550", "IPE 600", "IPE 750 \u00d7 134", "IPE 750 \u00d7 147", "IPE 750 \u00d7 173", "IPE 750 \u00d7 196" }),
        ("IPE O", new[] { "IPE O 180", "IPE O 200", "IPE O 220", "IPE O 240", "IPE O 270", "IPE O 300", "IPE O 330", "IPE O 360", "IPE O 400", "IPE O 450", "IPE O 500", "IPE O 550", "IPE O 600" }),
        ("IPE V", new[] { "IPE V 400", "IPE V 450", "IPE V 500", "IPE V 550", "IPE V 600" }),
        ("HE AA", new[] { "HE 100 AA", "HE 120 AA", "HE 140 AA", "HE 160 AA", "HE 180 AA", "HE 200 AA", "HE 220 AA", "HE 240 AA", "HE 260 AA", "HE 280 AA", "HE 300 AA", "HE 320 AA", "HE 340 AA", "HE 360 AA", "HE 400 AA", "HE 450 AA", "HE 500 AA", "HE 550 AA", "HE 600 AA", "HE 650 AA", "HE 700 AA", "HE 800 AA", "HE 900 AA", "HE 1000 AA" }),
        ("HE A", new[] { "HE 100 A", "HE 120 A", "HE 140 A", "HE 160 A", "HE 180 A", "HE 200 A", "HE 220 A", "HE 240 A", "HE 260 A", "HE 280 A", "HE 300 A", "HE 320 A", "HE 340 A", "HE 360 A", "HE 400 A", "HE 450 A", "HE 500 A", "HE 550 A", "HE 600 A", "HE 650 A", "HE 700 A", "HE 800 A", "HE 900 A", "HE 1000 A" }),
        ("HE B", new[] { "HE 100 B", "HE 120 B", "HE 140 B", "HE 160 B", "HE 180 B", "HE 200 B", "HE 220 B", "HE 240 B", "HE 260 B", "HE 280 B", "HE 300 B", "HE 320 B", "HE 340 B", "HE 360 B", "HE 400 B", "HE 450 B", "HE 500 B", "HE 550 B", "HE 600 B", "HE 650 B", "HE 700 B", "HE 800 B", "HE 900 B", "HE 1000 B" }),
        ("HE C", new[] { "HE 100 C", "HE 120 C", "HE 140 C", "HE 160 C", "HE 180 C", "HE 200 C", "HE 220 C", "HE 240 C", "HE 260 C", "HE 280 C", "HE 300 C", "HE 320 C" }),
        ("HE M", new[] { "HE 100 M", "HE 120 M", "HE 140 M", "HE 160 M", "HE 180 M", "HE 200 M", "HE 220 M", "HE 240 M", "HE 260 M", "HE 280 M", "HE 300 M", "HE 320 M", "HE 340 M", "HE 360 M", "HE 400 M", "HE 450 M", "HE 500 M", "HE 550 M", "HE 600 M", "HE 650 M", "HE 700 M", "HE 800 M", "HE 900 M", "HE 1000 M" }),
        ("HE", new[] { "HE 600 \u00d7 337", "HE 600 \u00d7 399", "HE 650 \u00d7 343", "HE 650 \u00d7 407", "HE 700 \u00d7 352", "HE 700 \u00d7 418", "HE 800 \u00d7 373", "HE 800 \u00d7 444", "HE 900 \u00d7 391", "HE 900 \u00d7 466", "HE 1000 \u00d7 249", "HE 1000 \u00d7 393", "HE 1000 \u00d7 415", "HE 1000 \u00d7 438", "HE 1000 \u00d7 494", "HE 1000 \u00d7 584" }),
        ("HL", new[] { "HL 920 \u00d7 344", "HL 920 \u00d7 368", "HL 920 \u00d7 390", "HL 920 \u00d7 420", "HL 920 \u00d7 449", "HL 920 \u00d7 491", "HL 920 \u00d7 537", "HL 920 \u00d7 588", "HL 920 \u00d7 656", "HL 920 \u00d7 725", "HL 920 \u00d7 787", "HL 920 \u00d7 970", "HL 920 \u00d7 1077", "HL 920 \u00d7 1194", "HL 920 \u00d7 1269", "HL 920 \u00d7 1377", "HL 1000 \u00d7 443", "HL 1000 \u00d7 483", "HL 1000 \u00d7 539", "HL 1000 \u00d7 554", "HL 1000 \u00d7 591", "HL 1000 \u00d7 642", "HL 1000 \u00d7 748", "HL 1000 \u00d7 883", "HL 1000 \u00d7 976", "HL 1100 \u00d7 548", "HL 1100 \u00d7 607" }),
        ("HL AA", new[] { "HL 1000 AA" }),
        ("HL A", new[] { "HL 1000 A", "HL 1100 A" }),
        ("HL B", new[] { "HL 1000 B", "HL 1100 B" }),
        ("HL M", new[] { "HL 1000 M", "HL 1100 M" }),
        ("HL R", new[] { "HL 1100 R" }),
        ("HLZ A", new[] { "HLZ 1100 A" }),
        ("HLZ B", new[] { "HLZ 1100 B" }),
        ("HLZ C", new[] { "HLZ 1100 C" }),
        ("HLZ D", new[] { "HLZ 1100 D" }),
        ("HD", new[] { "HD 260 \u00d7 114", "HD 260 \u00d7 142", "HD 260 \u00d7 172", "HD 260 \u00d7 225", "HD 260 \u00d7 299", "HD 320 \u00d7 127", "HD 320 \u00d7 158", "HD 320 \u00d7 198", "HD 320 \u00d7 245", "HD 320 \u00d7 300", "HD 360 \u00d7 134", "HD 360 \u00d7 147", "HD 360 \u00d7 162", "HD 360 \u00d7 179", "HD 360 \u00d7 196", "HD 400 \u00d7 187", "HD 400 \u00d7 216", "HD 400 \u00d7 237", "HD 400 \u00d7 262", "HD 400 \u00d7 287", "HD 400 \u00d7 314", "HD 400 \u00d7 347", "HD 400 \u00d7 382", "HD 400 \u00d7 421", "HD 400 \u00d7 463", "HD 400 \u00d7 509", "HD 400 \u00d7 551", "HD 400 \u00d7 592", "HD 400 \u00d7 634", "HD 400 \u00d7 677", "HD 400 \u00d7 744", "HD 400 \u00d7 818", "HD 400 \u00d7 900", "HD 400 \u00d7 990", "HD 400 \u00d7 1086", "HD 400 \u00d7 1202", "HD 400 \u00d7 1299" }),
        ("HP", new[] { "HP 200 \u00d7 43", "HP 200 \u00d7 53", "HP 220 \u00d7 57", "HP 260 \u00d7 75", "HP 260 \u00d7 87", "HP 305 \u00d7 79", "HP 305 \u00d7 88", "HP 305 \u00d7 95", "HP 305 \u00d7 110", "HP 305 \u00d7 126", "HP 305 \u00d7 149", "HP 305 \u00d7 180", "HP 305 \u00d7 186", "HP 305 \u00d7 223", "HP 320 \u00d7 88", "HP 320 \u00d7 103", "HP 320 \u00d7 117", "HP 320 \u00d7 147", "HP 320 \u00d7 184", "HP 360 \u00d7 109", "HP 360 \u00d7 133", "HP 360 \u00d7 152", "HP 360 \u00d7 174", "HP 360 \u00d7 180", "HP 400 \u00d7 122", "HP 400 \u00d7 140", "HP 400 \u00d7 158", "HP 400 \u00d7 176", "HP 400 \u00d7 194", "HP 400 \u00d7 213", "HP 400 \u00d7 231", "HP18X204", "HP18X181", "HP18X157", "HP18X135", "HP16X183", "HP16X162", "HP16X141", "HP16X121", "HP16X101", "HP16X88", "HP14X117", "HP14X102", "HP14X89", "HP14X73", "HP12X89", "HP12X84", "HP12X74", "HP12X63", "HP12X53", "HP10X57", "HP10X42", "HP8X36" }),
        ("UBP", new[] { "UBP 203 \u00d7 203 \u00d7 45", "UBP 203 \u00d7 203 \u00d7 54", "UBP 254 \u00d7 254 \u00d7 63", "UBP 254 \u00d7 254 \u00d7 71", "UBP 254 \u00d7 254 \u00d7 85", "UBP 305 \u00d7 305 \u00d7 79", "UBP 305 \u00d7 305 \u00d7 88", "UBP 305 \u00d7 305 \u00d7 95", "UBP 305 \u00d7 305 \u00d7 110", "UBP 305 \u00d7 305 \u00d7 126", "UBP 305 \u00d7 305 \u00d7 149", "UBP 305 \u00d7 305 \u00d7 186", "UBP 305 \u00d7 305 \u00d7 223", "UBP 356 \u00d7 368 \u00d7 109", "UBP 356 \u00d7 368 \u00d7 133", "UBP 356 \u00d7 368 \u00d7 152", "UBP 356 \u00d7 368 \u00d7 174" }),
        ("UB", new[] { "UB 127 \u00d7 76 \u00d7 13", "UB 152 \u00d7 89 \u00d7 16", "UB 178 \u00d7 102 \u00d7 19", "UB 203 \u00d7 102 \u00d7 23", "UB 203 \u00d7 133 \u00d7 25", "UB 203 \u00d7 133 \u00d7 30", "UB 254 \u00d7 102 \u00d7 22", "UB 254 \u00d7 102 \u00d7 25", "UB 254 \u00d7 102 \u00d7 28", "UB 254 \u00d7 146 \u00d7 31", "UB 254 \u00d7 146 \u00d7 37", "UB 254 \u00d7 146 \u00d7 43", "UB 305 \u00d7 102 \u00d7 25", "UB 305 \u00d7 102 \u00d7 28", "UB 305 \u00d7 102 \u00d7 33", "UB 305 \u00d7 127 \u00d7 37", "UB 305 \u00d7 127 \u00d7 42", "UB 305 \u00d7 127 \u00d7 48", "UB 305 \u00d7 165 \u00d7 40", "UB 305 \u00d7 165 \u00d7 46", "UB 305 \u00d7 165 \u00d7 54", "UB 356 \u00d7 127 \u00d7 33", "UB 356 \u00d7 127 \u00d7 39", "UB 356 \u00d7 171 \u00d7 45", "UB 356 \u00d7 171 \u00d7 51", "UB 356 \u00d7 171 \u00d7 57", "UB 356 \u00d7 171 \u00d7 67", "UB 406 \u00d7 140 \u00d7 39", "UB 406 \u00d7 140 \u00d7 46", "UB 406 \u00d7 178 \u00d7 54", "UB 406 \u00d7 178 \u00d7 60", "UB 406 \u00d7 178 \u00d7 67", "UB 406 \u00d7 178 \u00d7 74", "UB 457 \u00d7 152 \u00d7 52", "UB 457 \u00d7 152 \u00d7 60", "UB 457 \u00d7 152 \u00d7 67", "UB 457 \u00d7 152 \u00d7 74", "UB 457 \u00d7 152 \u00d7 82", "UB 457 \u00d7 191 \u00d7 67", "UB 457 \u00d7 191 \u00d7 74", "UB 457 \u00d7 191 \u00d7 82", "UB 457 \u00d7 191 \u00d7 89", "UB 457 \u00d7 191 \u00d7 98", "UB 533 \u00d7 210 \u00d7 82", "UB 533 \u00d7 210 \u00d7 92", "UB 533 \u00d7 210 \u00d7 101", "UB 533 \u00d7 210 \u00d7 109", "UB 533 \u00d7 210 \u00d7 122", "UB 610 \u00d7 229 \u00d7 101", "UB 610 \u00d7 229 \u00d7 113", "UB 610 \u00d7 229 \u00d7 125", "UB 610 \u00d7 229 \u00d7 140", "UB 610 \u00d7 305 \u00d7 149", "UB 610 \u00d7 305 \u00d7 179", "UB 610 \u00d7 305 \u00d7 238", "UB 686 \u00d7 254 \u00d7 125", "UB 686 \u00d7 254 \u00d7 140", "UB 686 \u00d7 254 \u00d7 152", "UB 686 \u00d7 254 \u00d7 170", "UB 762 \u00d7 267 \u00d7 134", "UB 762 \u00d7 267 \u00d7 147", "UB 762 \u00d7 267 \u00d7 173", "UB 762 \u00d7 267 \u00d7 197", "UB 838 \u00d7 292 \u00d7 176", "UB 838 \u00d7 292 \u00d7 194", "UB 838 \u00d7 292 \u00d7 226", "UB 914 \u00d7 305 \u00d7 201", "UB 914 \u00d7 305 \u00d7 224", "UB 914 \u00d7 305 \u00d7 238", "UB 914 \u00d7 305 \u00d7 253", "UB 914 \u00d7 305 \u00d7 271", "UB 914 \u00d7 305 \u00d7 289", "UB 914 \u00d7 305 \u00d7 313", "UB 914 \u00d7 305 \u00d7 345", "UB 914 \u00d7 305 \u00d7 381", "UB 914 \u00d7 305 \u00d7 425", "UB 914 \u00d7 305 \u00d7 474", "UB 914 \u00d7 305 \u00d7 521", "UB 914 \u00d7 305 \u00d7 576", "UB 914 \u00d7 419 \u00d7 343", "UB 914 \u00d7 419 \u00d7 388", "UB 1016 \u00d7 305 \u00d7 222", "UB 1016 \u00d7 305 \u00d7 249", "UB 1016 \u00d7 305 \u00d7 272", "UB 1016 \u00d7 305 \u00d7 314", "UB 1016 \u00d7 305 \u00d7 350", "UB 1016 \u00d7 305 \u00d7 393", "UB 1016 \u00d7 305 \u00d7 415", "UB 1016 \u00d7 305 \u00d7 438", "UB 1016 \u00d7 305 \u00d7 494", "UB 1016 \u00d7 305 \u00d7 584", "UB 610 \u00d7 178 \u00d7 100", "UB 610 \u00d7 178 \u00d7 92", "UB 610 \u00d7 178 \u00d7 82", "UB 533 \u00d7 312 \u00d7 273", "UB 533 \u00d7 312 \u00d7 219", "UB 533 \u00d7 312 \u00d7 182", "UB 533 \u00d7 312 \u00d7 151", "UB 533 \u00d7 210 \u00d7 138", "UB 533 \u00d7 165 \u00d7 85", "UB 533 \u00d7 165 \u00d7 75", "UB 533 \u00d7 165 \u00d7 66", "UB 457 \u00d7 191 \u00d7 161", "UB 457 \u00d7 191 \u00d7 133", "UB 457 \u00d7 191 \u00d7 106", "UB 406 \u00d7 178 \u00d7 85", "UB 406 \u00d7 140 \u00d7 53" }),
        ("UC", new[] { "UC 152 \u00d7 152 \u00d7 23", "UC 152 \u00d7 152 \u00d7 30", "UC 152 \u00d7 152 \u00d7 37", "UC 203 \u00d7 203 \u00d7 46", "UC 203 \u00d7 203 \u00d7 52", "UC 203 \u00d7 203 \u00d7 60", "UC 203 \u00d7 203 \u00d7 71", "UC 203 \u00d7 203 \u00d7 86", "UC 254 \u00d7 254 \u00d7 73", "UC 254 \u00d7 254 \u00d7 89", "UC 254 \u00d7 254 \u00d7 107", "UC 254 \u00d7 254 \u00d7 132", "UC 254 \u00d7 254 \u00d7 167", "UC 305 \u00d7 305 \u00d7 97", "UC 305 \u00d7 305 \u00d7 118", "UC 305 \u00d7 305 \u00d7 137", "UC 305 \u00d7 305 \u00d7 158", "UC 305 \u00d7 305 \u00d7 198", "UC 305 \u00d7 305 \u00d7 240", "UC 305 \u00d7 305 \u00d7 283", "UC 356 \u00d7 368 \u00d7 129", "UC 356 \u00d7 368 \u00d7 153", "UC 356 \u00d7 368 \u00d7 177", "UC 356 \u00d7 368 \u00d7 202", "UC 356 \u00d7 406 \u00d7 235", "UC 356 \u00d7 406 \u00d7 287", "UC 356 \u00d7 406 \u00d7 340", "UC 356 \u00d7 406 \u00d7 393", "UC 356 \u00d7 406 \u00d7 467", "UC 356 \u00d7 406 \u00d7 509", "UC 356 \u00d7 406 \u00d7 551", "UC 356 \u00d7 406 \u00d7 592", "UC 356 \u00d7 406 \u00d7 634", "UC 356 \u00d7 406 \u00d7 677", "UC 356 \u00d7 406 \u00d7 744", "UC 356 \u00d7 406 \u00d7 818", "UC 356 \u00d7 406 \u00d7 900", "UC 356 \u00d7 406 \u00d7 990", "UC 356 \u00d7 406 \u00d7 1086", "UC 356 \u00d7 406 \u00d7 1202", "UC 356 \u00d7 406 \u00d7 1299", "UC 203 \u00d7 203 \u00d7 127", "UC 203 \u00d7 203 \u00d7 113", "UC 203 \u00d7 203 \u00d7 100", "UC 152 \u00d7 152 \u00d7 51", "UC 152 \u00d7 152 \u00d7 44" }),
        ("W", new[] { "W44X408", "W44X368", "W44X335", "W44X290", "W44X262", "W44X230", "W40X655", "W40X593", "W40X503", "W40X431", "W40X397", "W40X372", "W40X362", "W40X324", "W40X297", "W40X277", "W40X249", "W40X215", "W40X199", "W40X392", "W40X331", "W40X327", "W40X294", "W40X278", "W40X264", "W40X235", "W40X211", "W40X183", "W40X167", "W40X149", "W36X925", "W36X853", "W36X802", "W36X723", "W36X652", "W36X529", "W36X487", "W36X441", "W36X395", "W36X361", "W36X330", "W36X302", "W36X282", "W36X262", "W36X247", "W36X231", "W36X387", "W36X350", "W36X318", "W36X286", "W36X256", "W36X232", "W36X210", "W36X194", "W36X182", "W36X170", "W36X160", "W36X150", "W36X135", "W33X387", "W33X354", "W33X318", "W33X291", "W33X263", "W33X241", "W33X221", "W33X201", "W33X169", "W33X152", "W33X141", "W33X130", "W33X118", "W30X391", "W30X357", "W30X326", "W30X292", "W30X261", "W30X235", "W30X211", "W30X191", "W30X173", "W30X148", "W30X132", "W30X124", "W30X116", "W30X108", "W30X99", "W30X90", "W27X539", "W27X368", "W27X336", "W27X307", "W27X281", "W27X258", "W27X235", "W27X217", "W27X194", "W27X178", "W27X161", "W27X146", "W27X129", "W27X114", "W27X102", "W27X94", "W27X84", "W24X370", "W24X335", "W24X306", "W24X279", "W24X250", "W24X229", "W24X207", "W24X192", "W24X176", "W24X162", "W24X146", "W24X131", "W24X117", "W24X104", "W24X103", "W24X94", "W24X84", "W24X76", "W24X68", "W24X62", "W24X55", "W21X275", "W21X248", "W21X223", "W21X201", "W21X182", "W21X166", "W21X147", "W21X132", "W21X122", "W21X111", "W21X101", "W21X93", "W21X83", "W21X73", "W21X68", "W21X62", "W21X55", "W21X48", "W21X57", "W21X50", "W21X44", "W18X311", "W18X283", "W18X258", "W18X234", "W18X211", "W18X192", "W18X175", "W18X158", "W18X143", "W18X130", "W18X119", "W18X106", "W18X97", "W18X86", "W18X76", "W18X71", "W18X65", "W18X60", "W18X55", "W18X50", "W18X46", "W18X40", "W18X35", "W16X100", "W16X89", "W16X77", "W16X67", "W16X57", "W16X50", "W16X45", "W16X40", "W16X36", "W16X31", "W16X26", "W14X873", "W14X808", "W14X730", "W14X665", "W14X605", "W14X550", "W14X500", "W14X455", "W14X426", "W14X398", "W14X370", "W14X342", "W14X311", "W14X283", "W14X257", "W14X233", "W14X211", "W14X193", "W14X176", "W14X159", "W14X145", "W14X132", "W14X120", "W14X109", "W14X99", "W14X90", "W14X82", "W14X74", "W14X68", "W14X61", "W14X53", "W14X48", "W14X43", "W14X38", "W14X34", "W14X30", "W14X26", "W14X22", "W12X336", "W12X305", "W12X279", "W12X252", "W12X230", "W12X210", "W12X190", "W12X170", "W12X152", "W12X136", "W12X120", "W12X106", "W12X96", "W12X87", "W12X79", "W12X72", "W12X65", "W12X58", "W12X53", "W12X50", "W12X45", "W12X40", "W12X35", "W12X30", "W12X26", "W12X22", "W12X19", "W12X16", "W12X14", "W10X112", "W10X100", "W10X88", "W10X77", "W10X68", "W10X60", "W10X54", "W10X49", "W10X45", "W10X39", "W10X33", "W10X30", "W10X26", "W10X22", "W10X19", "W10X17", "W10X15", "W10X12", "W8X67", "W8X58", "W8X48", "W8X40", "W8X35", "W8X31", "W8X28", "W8X24", "W8X21", "W8X18", "W8X15", "W8X13", "W8X10", "W6X25", "W6X20", "W6X15", "W6X16", "W6X12", "W6X9", "W6X8.5", "W5X19", "W5X16", "W4X13" }),
        ("M", new[] { "M12.5X12.4", "M12.5X11.6", "M12X11.8", "M12X10.8", "M12X10", "M10X9", "M10X8", "M10X7.5", "M8X6.5", "M8X6.2", "M6X4.4", "M6X3.7", "M5X18.9", "M4X6", "M4X4.08", "M3X2.9" }),
        ("S", new[] { "S24X121", "S24X106", "S24X100", "S24X90", "S24X80", "S20X96", "S20X86", "S20X75", "S20X66", "S18X70", "S18X54.7", "S15X50", "S15X42.9", "S12X50", "S12X40.8", "S12X35", "S12X31.8", "S10X35", "S10X25.4", "S8X23", "S8X18.4", "S6X17.25", "S6X12.5", "S5X10", "S4X9.5", "S4X7.7", "S3X7.5", "S3X5.7" }),
    };

    /// <summary>
    /// The grades the property glossary lists under <paramref name="kind"/>, or the
    /// stored-model off-line table when there is no glossary. An unknown material answers
    /// empty — nothing to pick — exactly as the glossary itself does.
    /// </summary>
    public static IReadOnlyList<string> Grades(PropertyTables? tables, MaterialKind kind)
        => tables is not null
            ? tables.GradeNames(kind)
            : StoredGrades.FirstOrDefault(g => g.Kind == kind).Grades ?? Array.Empty<string>();

    /// <summary>
    /// The section families in the stored model, in file order — none of the synthetic
    /// matches <see cref="CatalogueFamily"/> could also carry.
    /// </summary>
    public static IReadOnlyList<string> Families(PropertyTables? tables)
        => tables is not null
            ? tables.Catalogue.Select(f => f.Name).Distinct().ToList()
            : StoredCatalogue.Select(f => f.Family).ToList();

    /// <summary>
    /// The sizes a family holds — the names the schema stores, for the section finder. An
    /// unknown family is empty.
    /// </summary>
    public static IReadOnlyList<string> Sizes(PropertyTables? tables, string family)
    {
        // A null family answers empty before either source is asked, so the glossary lookup never
        // sees null. The same empty list comes back for a family neither source knows, so callers
        // cannot tell "no such family" from "family with no sizes".
        if (family is null) return Array.Empty<string>();
        return tables is not null
            ? (IReadOnlyList<string>?)tables.Family(family)?.Sizes.Select(s => s.Label).ToList() ?? Array.Empty<string>()
            : StoredCatalogue.FirstOrDefault(f => string.Equals(f.Family, family, StringComparison.OrdinalIgnoreCase)).Sizes
              ?? Array.Empty<string>();
    }
}

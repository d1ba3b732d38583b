/*
 * Holds the fixed text of the result components, meaning their names, nicknames, descriptions,
 * inputs and outputs, and the messages a drawn result gives when it cannot be drawn as asked. A
 * ParamText can carry a unit kind. ResultTexts.Unit then builds its name with the default unit of
 * that kind and sets Unit, and Named later rebuilds the name for other units by cutting at the
 * last " [". Each ComponentText is a static readonly field built when ResultTexts is first used,
 * from shared pieces: Model, Range, the Case overloads and the Results name. Static readonly
 * fields are initialized in textual order, so Model and Range stay above every component that
 * lists them; below, those entries would still be null when the components are built.
 * DrawnResultTexts puts counts and names into warnings by plain string concatenation, and some of
 * them pick singular or plural wording.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts
{
    /// <summary>
    /// A component input's or output's name, nickname and text, and the unit it is given in, if any.
    /// </summary>
    public sealed record ParamText(string Name, string Nickname, string Text)
    {
        /// <summary>
        /// Null for a plain input or output. ResultTexts.Unit sets it and also puts the default
        /// unit of that kind into Name, and Named depends on the two being set together.
        /// </summary>
        public UnitKind? Unit { get; init; }

        /// <summary>
        /// The name with the unit of the given units in it, or the name as it is when it has no unit.
        /// </summary>
        public string Named(ResultUnits units)
        {
            // Without a unit kind, the name is returned exactly as built, and no search for a
            // bracket is made.
            if (Unit is not UnitKind kind)
                return Name;
            // The stem is Name up to the last ordinal " [", so "Along [u]" gives "Along", and a
            // name holding an earlier " [" keeps it in the stem. That stem is passed to WithUnit
            // with the unit that the given ResultUnits maps this kind to. A name with Unit set but
            // no " [" would give LastIndexOf −1, and Substring would then throw, so Unit and the
            // bracketed name go together.
            return ResultCaseInput.WithUnit(Name.Substring(0, Name.LastIndexOf(" [", StringComparison.Ordinal)), units.Of(kind));
        }
    }

    /// <summary>
    /// A component's name, nickname, description, inputs and outputs.
    /// </summary>
    public sealed record ComponentText(string Name, string Nickname, string Description, IReadOnlyList<ParamText> Inputs, IReadOnlyList<ParamText> Outputs);

    /// <summary>
    /// The result components' inputs and outputs.
    /// </summary>
    public static class ResultTexts
    {
        /// <summary>
        /// Text of the CombinationSelector's output. The CaseSelector's output has its own longer
        /// text, which describes one branch per load case under All.
        /// </summary>
        public const string ResultCaseOutput = "Result case for the result components.";
        /// <summary>
        /// Output name shared by Contour, Line contour, Diagram and Reactions, and input name of
        /// Deformed shape and Isolines. Changing it renames both ends of those connections at once.
        /// </summary>
        public const string Results = "Results";
        /// <summary>
        /// Nickname that goes with Results on every one of those inputs and outputs.
        /// </summary>
        public const string ResultsNickname = "Res";
        /// <summary>
        /// Passed to ResultValues.Show.InputText with ValueShow.All as the default for Member
        /// forces. Unlike ResultValuesShow, its All adds the zero crossings.
        /// </summary>
        public const string MemberForcesShow = "Where the values are read: where each force is largest and smallest (Peaks), the ends, turning points and jumps (Turns), at a spacing (Interval), or all of those and the zero crossings (All)";
        /// <summary>
        /// Lead-in text for the Quantity input of Member formulas, which ForceChoice.InputText
        /// completes with DiagramQuantity.My as the default.
        /// </summary>
        public const string MemberFormulasQuantity = "Force to give the formula of";

        // The diagram's quantity.
        public const string DiagramQuantityText = "Quantity to draw";

        // Where the result values' numbers go.
        public const string ResultValuesShow = "Where the numbers go: each member's largest and smallest (Peaks), its ends, turning points and jumps (Turns), at a spacing (Interval), or every station (All)";

        /// <summary>
        /// The result case input, known by its name and its nickname and the result case's sentence.
        /// </summary>
        public static ParamText Case(ResultKind own) => new ParamText("Result case", Nicknames.Of("Result case"), ResultCaseInput.Text(own));

        /// <summary>
        /// The result case input, with the sentence written out.
        /// </summary>
        public static ParamText Case(string own) => new ParamText("Result case", Nicknames.Of("Result case"), ResultCaseInput.Text(own));

        /// <summary>
        /// An input or output whose unit is named, with the default unit of its kind.
        /// </summary>
        public static ParamText Unit(string name, UnitKind kind, string nickname, string text) =>
            new ParamText(ResultCaseInput.WithUnit(name, ResultUnits.Default.Of(kind)), nickname, text) { Unit = kind };

        /// <summary>
        /// A component's output names, with its units in them.
        /// </summary>
        public static IReadOnlyList<string> OutputNames(ComponentText t, ResultUnits units) =>
            t.Outputs.Select(o => o.Named(units)).ToList();

        /// <summary>
        /// A parameter's name, nickname and input text, for the values' inputs and outputs.
        /// </summary>
        private static ParamText Of((string Name, string Nickname) p, string text) => new ParamText(p.Name, p.Nickname, text);

        /// <summary>
        /// The model input, the same everywhere.
        /// </summary>
        public static readonly ParamText Model = new ParamText("Superstructure Model", "SSM", "Model to read.");

        /// <summary>
        /// The drawn components' fixed ranges, all named and nicknamed and written the same.
        /// </summary>
        public static readonly ParamText Range = new ParamText("Range", "D", "Fixed range, in the unit of the Unit output. Default: automatic.");

        // Choosing a load case.
        public static readonly ComponentText CaseSelector = new ComponentText(
            "Case", "Case",
            "Select a load case for the result components, or all of them.",
            new[]
            {
                Model,
                new ParamText("Case", Nicknames.Of("Load case"), "Load case by name or by its number in the app's list, or All. Default: All."),
            },
            new[] { new ParamText("Result case", Nicknames.Of("Result case"), "Result case for the result components. With All, one per load case, each on its own branch.") });

        // Choosing a combination or its envelope.
        public static readonly ComponentText CombinationSelector = new ComponentText(
            "Result combination",
            "Result combination",
            "Select an SLS, ULS or accidental combination for the result components, or its envelope.",
            new[]
            {
                Model,
                new ParamText("Type", Nicknames.Of("Type"), ResultSelection.Combinations.InputText("Combinations to choose from", ResultKind.Sls)),
                new ParamText("Combination", Nicknames.Of("Combination"), "Combination by name or by its number in the app's list, or Envelope. Default: Envelope."),
                new ParamText("Side", "S", ResultSelection.Sides.InputText("Side of the envelope", EnvelopeReduction.Worst)),
            },
            new[] { new ParamText("Result case", Nicknames.Of("Result case"), ResultCaseOutput) });

        // Give the deflections.
        public static readonly ComponentText Deflections = new ComponentText(
            "Deflections", "Deflections",
            "Get the deflection at every node of the analysis mesh, and the largest along each line member from its exact curve between the nodes.",
            new[] { Model, Case(ResultKind.Sls) },
            new[]
            {
                Unit("Vectors", UnitKind.Displacement, "V", "Deflection at each mesh node."),
                new ParamText("Nodes", "N", "Mesh nodes, in the same order."),
                Unit("Max", UnitKind.Displacement, "Max", "Largest deflection, at a node or along a line member."),
                Unit("Along", UnitKind.Displacement, "A", "Largest deflection along each line member, from its exact curve. One per member as drawn."),
                new ParamText("Places", "P", "Where each member's largest deflection is, in the same order."),
                new ParamText("Governing", "G", "Combination governing each member's largest deflection, in the same order. Envelope only."),
            });

        // Give the internal forces along the members.
        public static readonly ComponentText MemberForces = new ComponentText(
            "Member forces",
            "Forces",
            "Get the internal forces along the line members.",
            new[]
            {
                Model,
                Case(ResultKind.Uls),
                new ParamText("Line members", Nicknames.Of("Line member"), "Only these line members, one branch each. Default: all."),
                Of(ResultValues.Inputs[1], ResultValues.Show.InputText(MemberForcesShow, ValueShow.All)),
                Of(ResultValues.Inputs[2], "Distance between values along a member, in the length unit. Interval only. Default: 1 m."),
            },
            new[]
            {
                Unit("N", UnitKind.Force, "N", "Axial force. One branch per member, the six forces read at the same places."),
                Unit("Vy", UnitKind.Force, "Vy", "Shear along local y."),
                Unit("Vz", UnitKind.Force, "Vz", "Shear along local z."),
                Unit("T", UnitKind.Moment, "T", "Torsion."),
                Unit("My", UnitKind.Moment, "My", "Bending about local y."),
                Unit("Mz", UnitKind.Moment, "Mz", "Bending about local z."),
                new ParamText("Parameters", "t", "Parameter of each value along the member, 0 at its start to 1 at its end."),
                new ParamText("Governing", "G", "Combination governing each force at each value, one branch per member and force. Envelope only."),
            });

        // The members' forces as formulas to Grasshopper's Evaluate.
        public static readonly ComponentText MemberFormulas = new ComponentText(
            "Member formulas",
            "Formulas",
            "Get an internal force along the line members as a formula in x, for Grasshopper's Evaluate component.",
            new[]
            {
                Model,
                Case(ResultKind.Uls),
                new ParamText("Quantity", "Q", ResultQuantities.ForceChoice.InputText(MemberFormulasQuantity, DiagramQuantity.My)),
                new ParamText("Line members", Nicknames.Of("Line member"), "Only these line members. Default: all."),
            },
            new[]
            {
                new ParamText("Expression", "F", "Formula of the force in x, one per member, for the F input of Grasshopper's Evaluate. x is the distance from the member's start, in the length unit. Where the formula changes along a member, it is written If(x≤a, …, …)."),
                new ParamText("Domain", "D", "The x the formula holds for, 0 to the member's length, one per member. Grasshopper's Range makes values of x from it."),
            });

        // Give the support reactions.
        public static readonly ComponentText ReactionsValues = new ComponentText(
            "Reactions values",
            "Reactions values",
            "Get the support reactions as forces and moments.",
            new[] { Model, Case(ResultKind.Uls) },
            new[]
            {
                Unit("Forces", UnitKind.Force, "F", "Forces in global axes."),
                Unit("Moments", UnitKind.Moment, "M", "Moments in global axes."),
                new ParamText("Nodes", "N", "Supported nodes, in the same order."),
                Unit("Sum", UnitKind.Force, "S", "Sum of the forces."),
            });

        // Give the surface members' forces at the mesh nodes.
        public static readonly ComponentText SurfaceForces = new ComponentText(
            "Surface forces",
            "Surface forces",
            "Get the internal forces at the mesh nodes of the surface members.",
            new[] { Model, Case(ResultKind.Uls), new ParamText("Surface members", Nicknames.Of("Surface member"), "Only these surface members, from the model or Filter. Default: all.") },
            SurfaceForceValues.Shown
                .Select(q => ResultQuantities.Surfaces[q])
                .Select(info => Unit(info.Name, ResultUnits.KindOf(info.Key, "") ?? UnitKind.ForcePerMetre, info.Name,
                    (info.Family == "n" ? "Membrane force" : info.Family == "q" ? "Shear force" : "Moment") + " " + info.Name + " at each mesh node, a branch per surface member."))
                .Append(new ParamText("Points", "Pt", "Mesh nodes the values are at, in the same order."))
                .ToList());

        // Plot a surface result as colours on the surface members.
        public static readonly ComponentText Contour = new ComponentText(
            "Contour",
            "Contour",
            "Plot a surface result as contours on the surface members.",
            new[]
            {
                Model,
                Case("the SLS envelope for a deflection, the ULS envelope for the rest, worst magnitude"),
                new ParamText("Quantity", "Q", ResultQuantities.SurfaceChoice.InputText("Quantity to plot", SurfaceQuantity.UMag)),
                Range,
                new ParamText("Colours", "Cl", Gradients.Text),
                new ParamText("Surface members", Nicknames.Of("Surface member"), "Only these surface members, from the model or Filter. Default: all."),
            },
            new[]
            {
                new ParamText(Results, ResultsNickname, "One per surface member. Bakes as a surface, with what was plotted as user text."),
                new ParamText("Legend colours", "Lc", "Colours for Grasshopper's Legend, highest value first."),
                new ParamText("Legend tags", "Lt", "Values for Grasshopper's Legend, one per colour, with the unit."),
                new ParamText("Unit", "U", "Unit of the values: mm, rad, kN/m, kN·m/m or MPa."),
            });

        // Plot the forces and stresses of the line members, as colours on their solids.
        public static readonly ComponentText LineContour = new ComponentText(
            "Line contour",
            "Line contour",
            "Plot a line member result as contours on the members' solids.",
            new[]
            {
                Model,
                Case("the SLS envelope for a deflection, the ULS envelope for the rest, worst magnitude"),
                new ParamText("Quantity", "Q", ResultQuantities.LineChoice.InputText("Quantity to plot; σx is the axial plus bending stress", LineQuantity.My)),
                Range,
                new ParamText("Colours", "Cl", Gradients.Text),
                new ParamText("Line members", Nicknames.Of("Line member"), "Only these line members, from the model or Filter. Default: all."),
            },
            new[]
            {
                new ParamText(Results, ResultsNickname, "One per face of each member piece. Bakes as a surface, with what was plotted as user text. A member with no results along it (a rigid link) is there as its solid."),
                new ParamText("Legend colours", "Lc", "Colours for Grasshopper's Legend, highest value first."),
                new ParamText("Legend tags", "Lt", "Values for Grasshopper's Legend, one per colour, with the unit."),
                new ParamText("Unit", "U", "Unit of the values: mm, kN, kN·m or MPa."),
            });

        // Draw the deformed shape.
        public static readonly ParamText DeformedSections = new ParamText(
            "Sections", "Sec",
            "Each line member's cross-sections on the deformed shape, a mesh with its outline. Bakes as the exact surfaces, one polysurface per member piece.");

        /// <summary>
        /// Its result case input uses the string overload of Case, so the default is written out as
        /// a sentence instead of taken from a ResultKind. Its Results input takes the output of
        /// Contour or Line contour, which is named by the same shared constant.
        /// </summary>
        public static readonly ComponentText DeformedShape = new ComponentText(
            "Deformed shape",
            "Deformed",
            "Draw the deflected shape.",
            new[]
            {
                Model,
                Case("the combination governing the largest deflection in the SLS envelope"),
                new ParamText("Scale", "S", "Scale of the displacements. Default: automatic, the largest drawn at 2 % of the model's size."),
                new ParamText("Sections", "Sec", "True draws the members' cross-sections on the deformed shape. Default: true."),
                new ParamText(Results, ResultsNickname, "Results from Contour or Line contour, drawn in their colours on the deformed shape."),
            },
            new[]
            {
                new ParamText("Line members", "L", "Deflected axis of each line member, a curve. Bakes as the exact curve."),
                new ParamText("Surface members", Nicknames.Of("Surface member"), "Each surface member moved by its displacements, a mesh. Bakes as its own surface, bent."),
            });

        // Draw the members as solids: solids, sections and which member each belongs to.
        public static readonly ComponentText CrossSections = new ComponentText(
            "Cross-sections",
            "Sections",
            "Draw the members as solids, as the app does. Bakes as extrusions, one layer per section.",
            new[] { Model, new ParamText("Members", "Mem", "Only these line members and surface members, from the model or Filter. Default: all.") },
            new[]
            {
                new ParamText("Solids", "S", "One solid per member piece; a double angle or double channel is two."),
                new ParamText("Sections", "Sec", "Section of each solid, by name."),
                new ParamText("Member ids", "Id", "Id of the member each solid belongs to."),
            });

        // The analysis mesh, and the load case's deflection on it.
        public static readonly ComponentText AnalysisMesh = new ComponentText(
            "Analysis mesh",
            "Mesh",
            "Get the analysis mesh: a mesh per surface member, and the line members as polylines.",
            new[]
            {
                Model,
                Case(ResultKind.Sls),
                new ParamText("Scale", "S", "Scale of the displacements in the deformed meshes. Default: 1."),
            },
            new[]
            {
                new ParamText("Meshes", "M", "One mesh per surface member."),
                new ParamText("Line members", "L", "Line members as polylines of their mesh segments."),
                new ParamText("Deformed", "D", "Surface meshes moved by the displacements times the scale."),
            });

        // Draw a diagram along the line members, or the reactions: N, Vy, Vz, My, Mz or T.
        public static readonly ComponentText Diagram = new ComponentText(
            "Diagram",
            "Diagram",
            "Draw a diagram along the line members: N, Vy, Vz, My, Mz or T, or the reactions.",
            new[]
            {
                Model,
                Case(ResultKind.Uls),
                new ParamText("Quantity", "Q", ResultQuantities.DiagramChoice.InputText(DiagramQuantityText, DiagramQuantity.My)),
                new ParamText("Scale", "S", "Metres drawn per kN or kN·m. Default: automatic, the largest value drawn 2 m long."),
                new ParamText("Line members", Nicknames.Of("Line member"), "Only these line members, from the model or Filter. Default: all."),
            },
            new[]
            {
                new ParamText(Results, ResultsNickname, "One line per member piece or reaction arrow, a curve with its values."),
                new ParamText("Unit", "U", "Unit of the values: kN or kN·m."),
            });

        // Draw the support reactions as force arrows, globally, one per component.
        public static readonly ComponentText Reactions = new ComponentText(
            "Reactions",
            "Reactions",
            "Draw the support reactions as arrows, one per global force component.",
            new[]
            {
                Model,
                Case(ResultKind.Uls),
                new ParamText("Scale", "S", "Metres drawn per kN. Default: automatic, the largest value drawn 2 m long."),
            },
            new[]
            {
                new ParamText(Results, ResultsNickname, "One line per reaction arrow, a curve with its value."),
                new ParamText("Unit", "U", "Unit of the values: kN."),
            });

        // Draw lines of equal value, from the results of Contour or Line contour.
        public static readonly ComponentText IsolinesText = new ComponentText(
            "Isolines",
            "Isolines",
            "Draw lines of equal value on contours. Zero is always a line.",
            new[]
            {
                new ParamText(Results, ResultsNickname, "Results from Contour or Line contour."),
                new ParamText("Spacing", "Sp", "Step between lines, in the unit of the results. Default: a round step, about one line per colour of the gradient."),
            },
            new[]
            {
                new ParamText("Lines", "L", "Isolines as polylines on each contour, one branch per result."),
                new ParamText("Values", "V", "Value of each line, one branch per result."),
            });

        // Show the numbers on a diagram, reactions or contour, as 3D text or dots.
        public static readonly ComponentText ResultValuesText = new ComponentText(
            "Result values",
            "Values",
            "Show the numbers on a diagram, reactions or contour, as 3D text or dots.",
            new[]
            {
                Of(ResultValues.Inputs[0], "Results from Diagram, Reactions, Contour or Line contour."),
                Of(ResultValues.Inputs[1], ResultValues.Show.InputText(ResultValuesShow, ValueShow.Peaks)),
                Of(ResultValues.Inputs[2], "Distance between numbers along a member, in the length unit. Interval only. Default: 1 m."),
                Of(ResultValues.Inputs[3], "Significant figures. Default: 3."),
                Of(ResultValues.Inputs[4], TextStyles.Style.InputText("3D text in the model, or a dot at screen size", TextStyle.Text3d)),
                Of(ResultValues.Inputs[5], "Height of 3D text, in the length unit, or font size of a dot, in points. Default: 0.1 m, or 12 points."),
            },
            new[]
            {
                Of(ResultValues.Outputs[0], "Each number, in the unit named on the output."),
                Of(ResultValues.Outputs[1], "Plane of each number's text, in the same order."),
                Of(ResultValues.Outputs[2], "Each number as shown, with its unit."),
            });
    }

    /// <summary>
    /// What a drawn result says when it cannot be drawn the way it was asked.
    /// </summary>
    public static class DrawnResultTexts
    {
        // Why a drawn result cannot be drawn.
        public const string NoMesh = "The mesh is not in yet; it comes with the next solve.";
        /// <summary>
        /// Like NoMesh and the other lines ending in "it comes with the next solve", it tells the
        /// user that the data is missing only until the model is solved again, not that the request
        /// is wrong.
        /// </summary>
        public const string NoCrossSections = "The cross-sections are not in yet; they come with the next solve.";
        /// <summary>
        /// Used where an envelope needs its governing combination before a single deformed shape
        /// can be picked, as the Deformed shape default case describes.
        /// </summary>
        public const string NoGovernor = "The combination governing the largest deflection is not in yet; it comes with the next solve.";
        /// <summary>
        /// For one load case or combination whose deflections have not yet arrived, as opposed to
        /// the mesh or cross-sections as a whole.
        /// </summary>
        public const string NoDeflections = "The deflections of this case are not in yet; they come with the next solve.";
        /// <summary>
        /// Unlike the other missing-data messages, this one states a fallback instead of waiting
        /// for a solve: line members still drawn straight between nodes, and surface members
        /// skipped.
        /// </summary>
        public const string NoVertexDisplacements = "The displacements at the mesh nodes are not in yet. Line members are drawn node to node; surface members are not drawn.";
        /// <summary>
        /// Covers the deformed surface meshes only, as the Deformed output of Analysis mesh and the
        /// moved meshes of Deformed shape describe.
        /// </summary>
        public const string NoDeformedMeshes = "The displacements at the mesh nodes are not in yet; the deformed meshes come with the next solve.";
        /// <summary>
        /// The envelope counterpart for reactions, shown when an envelope is asked for and its
        /// reaction results have not arrived.
        /// </summary>
        public const string NoReactionEnvelope = "The reaction envelope is not in yet; it comes with the next solve.";
        /// <summary>
        /// Not a missing-data message. Only the reaction forces are drawn as arrows, and the
        /// moments are pointed to the Reactions values component.
        /// </summary>
        public const string ReactionMoments = "Reaction moments are not drawn; Reactions values lists them.";
        /// <summary>
        /// The combination name is inserted as given, so a name "C2" reads "An envelope has no one
        /// deformed shape; this is C2, the combination governing the largest deflection."
        /// </summary>
        public static string Governing(string name) =>
            "An envelope has no one deformed shape; this is " + name + ", the combination governing the largest deflection.";
        /// <summary>
        /// Both counts go in as plain numbers, and there is no singular form. With inferred 3 and
        /// elements 10, it reads "3 of 10 elements have an end slope inferred from their
        /// neighbours…".
        /// </summary>
        public static string Inferred(int inferred, int elements) =>
            inferred + " of " + elements + " elements have an end slope inferred from their neighbours (an interior analysis node, or a hinge). Exact where no load acts along the member; a close interpolation where one does.";

        // Surface results.
        public const string SpacingRefused = "Spacing must be more than zero; the automatic step is used.";
        /// <summary>
        /// Differs from SpacingRefused, where a bad value falls back to the automatic step. Here
        /// there is no colour range to derive a step from, so the user has to supply one.
        /// </summary>
        public const string NoSpacing = "Spacing: these results have no colour range to take a step from. Give a Spacing.";
        /// <summary>
        /// The skipped count is put first as a plain number. The wording covers both causes,
        /// another mesh or results that are gone, without saying which one applied.
        /// </summary>
        public static string ContoursLeftOut(int skipped) => skipped + " contours are not drawn: they are from another mesh, or their results are gone.";

        // Line member releases.
        public static string NoReleases(string error) => "The members' releases could not be read (" + error + "); hinges are drawn as rigid joints.";

        // Member forces.
        public static string NotAMember(string typeName) => "Members: a " + typeName + " is not a line member or a surface member; left out.";
        /// <summary>
        /// The failed count is put first. It counts member pieces, matching the Cross-sections
        /// component's one solid per piece.
        /// </summary>
        public static string NotBuilt(int failed) => failed + " pieces could not be built as extrusions.";
        /// <summary>
        /// The envelope flag picks the wording. For the name "My", true gives "The envelope's My
        /// along the members is not in yet…" and false gives "The My of this case along the members
        /// is not in yet…".
        /// </summary>
        public static string NoActions(string name, bool envelope) =>
            (envelope ? "The envelope's " + name : "The " + name + " of this case") + " along the members is not in yet; it comes with the next solve.";
        /// <summary>
        /// For the name "Vz", it reads "Nothing to draw: no Vz above the app's noise floor for this
        /// case." The threshold belongs to the app, not to this code.
        /// </summary>
        public static string NothingToDraw(string name) =>
            "Nothing to draw: no " + name + " above the app's noise floor for this case.";
        /// <summary>
        /// With reactions true, the count is always followed by the plural wording about edge
        /// supports. With reactions false, a count of 1 gets the singular sentence, and any other
        /// count, such as 2, gives "2 member pieces have no results along them… and are not drawn."
        /// </summary>
        public static string Unfielded(int count, bool reactions) =>
            reactions
                ? count + " reactions of edge supports have no single point and are not drawn."
                : (count == 1 ? "1 member piece has no results along it (a rigid link has none) and is not drawn." : count + " member pieces have no results along them (a rigid link has none) and are not drawn.");
        /// <summary>
        /// The spacing is formatted by LegendText.Plain and followed by a space and the unit. With
        /// an empty unit the string would end in that space, and TrimEnd removes it, so it ends
        /// with the number.
        /// </summary>
        public static string Every(double spacing, string unit) => ("Every " + LegendText.Plain(spacing) + " " + unit).TrimEnd();

        // Formulas.
        public static string Refused(int index, string refused) => "Result " + index + ": " + refused;

        // Isolines and values.
        public static string ContoursGone(int gone) =>
            (gone == 1 ? "One contour has no values: its results are gone." : gone + " contours have no values: their results are gone.");
        /// <summary>
        /// The component name comes first and the line count decides singular or plural. For
        /// "Isolines" with 4 lines, it reads "Isolines takes the results of Contour or Line
        /// contour; 4 lines of a diagram are left out." With 1, it uses "one line of a diagram is".
        /// </summary>
        public static string DiagramLinesLeftOut(string component, int lines) =>
            component + " takes the results of Contour or Line contour; " +
            (lines == 1 ? "one line of a diagram is" : lines + " lines of a diagram are") + " left out.";
    }
}

using System;

namespace Superstructure.Contracts;

/// <summary>Elastic foundation: member, modulus.</summary>
public static class ElasticFoundation
{
    /// <summary>Elastic foundation: the name.</summary>
    public const string Name = "Elastic foundation";
    /// <summary>The input holding the surface member to support, the modulus input and its nickname.</summary>
    public const string MemberInput = "Surface member", ModulusInput = "Spring stiffness", ModulusNickname = "k_s";
    /// <summary>The component's nickname.</summary>
    public const string Nickname = "Foundation";
    /// <summary>What an elastic foundation does.</summary>
    public const string Description = "Create an elastic foundation: a bed of vertical springs under a surface member, for a raft or a slab on ground.";
    /// <summary>What the Member input holds.</summary>
    public const string MemberText = "Surface member to support.";
    /// <summary>What the Modulus input holds: supplied in the user's force by length³, which depends on the unit setup.</summary>
    public const string ModulusText = "Modulus of subgrade reaction k_s. 0 is no foundation.";
    /// <summary>What the output holds.</summary>
    public const string OutputName = "Support", OutputNickname = "Sp", OutputText = "Elastic foundation.";
    /// <summary>The mistake when the member input holds a line member.</summary>
    public const string OnLineMember = "An elastic foundation goes under a surface member, not a line member.";

    /// <summary>The modulus unit in the given setup: the force and length units together.</summary>
    public static string Unit(SettingsSpec s) => s.Force + "/" + s.Length + "³";
    /// <summary>The modulus input's name in the given setup.</summary>
    public static string InputName(SettingsSpec s) => "Spring stiffness [" + Unit(s) + "]";

    /// <summary>The modulus: the setup's foundation unit in SI units.</summary>
    public static double ToSi(SettingsSpec s) => UnitTable.ToSi(Quantity.Force, s.Force) / Math.Pow(UnitTable.ToSi(Quantity.Length, s.Length), 3);

    /// <summary>The elastic foundation under a surface member at a modulus given in the setup's foundation unit; zero is no foundation, a negative or NaN modulus is a mistake.</summary>
    public static ElasticFoundationSpec Make(string key, SurfaceSpec surface, double ks, SettingsSpec units)
    {
        // Written as !(ks >= 0) so that NaN fails the test as well as negatives; zero passes and
        // means no foundation.
        if (!(ks >= 0)) throw new FieldException("must be zero (no foundation) or more.");
        // Stored in SI units, N/m³; a modulus of 10 in a setup of kN and m gives 10 × 1000 / 1³ =
        // 10000.
        return new ElasticFoundationSpec(key, surface, ks * ToSi(units));
    }

    /// <summary>The modulus an elastic foundation names, in the setup's foundation unit.</summary>
    public static double Of(ElasticFoundationSpec f, SettingsSpec units) => f.KsNm3 / ToSi(units);
}

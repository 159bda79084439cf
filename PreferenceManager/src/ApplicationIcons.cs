/// <summary>
/// Indexes into frmMain's imageListForTree: 0 pkg.ico, 1 avid.ico, 2 premiere.ico,
/// 3 after_effects.ico, 4 pmc.ico. Pref items use the package icon, as the user rows do.
/// </summary>
static class ApplicationIcons
{
    public const int AvidIcon = 1;
    public const int AvidPrefIcon = 0;
    public const int PremiereIcon = 2;
    public const int PremierePrefIcon = 0;
    public const int AfterEffectsIcon = 3;
    public const int AfterEffectsPrefIcon = 0;
}

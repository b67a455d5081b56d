namespace ArkLocalization
{
    /// <summary>
    /// Script indices, in the order of GameManager's language switch and
    /// Constants._languageStringKey.
    /// </summary>
    public enum Local
    {
        English,
        Korean,
        French,
        ChineseSimplified,
        TraditionalChinese,
        Japanese,
        German,
        Spanish,
        Russian,
        Italian,
        Portuguese,
        Thai,
        Turkish,
        Vietnamse
    }
}

/// <summary>
/// The characters' codes in the order of PrepareSource.listCharacter (the order SwitchCharacter
/// picks them by): the games match a character's code to the enum name at the prefab's index.
/// </summary>
public static class CharacterID
{
    /// <summary>
    /// Index 11 has no code: SwitchCharacter never picks it, so its name is the number and
    /// matches no code.
    /// </summary>
    public enum TypeChar
    {
        girl = 0,
        apple_1 = 1,
        apple_2 = 2,
        apple_3 = 3,
        ant = 4,
        boy = 5,
        alligator = 6,
        hippo = 7,
        monkey = 8,
        mother = 9,
        rabbit = 10,
        alligator_1 = 12,
        alligator_2 = 13,
        alligator_3 = 14,
        a_1 = 15,
        a_2 = 16,
        banana_1 = 17,
        banana_2 = 18,
        owl = 19,
        word_a = 20,
        grandma = 21,
        character_a = 22
    }
}

/// <summary>The save file form of a dictionary, as the debug dump of one names it.</summary>
public class DictionarySave : SaveObject
{
}

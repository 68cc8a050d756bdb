/// <summary>
/// Empty MenuElement subclass that adds no behavior of its own.
/// </summary>
public class TechniquesPanel : MenuElement
{
}

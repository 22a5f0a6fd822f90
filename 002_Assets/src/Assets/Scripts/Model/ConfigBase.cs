/// <summary>
/// A config read from a data file under Resources (file = path, type = extension).
/// </summary>
public abstract class ConfigBase
{
    public string file;
    public string type;

    public abstract void Init(string data);

    public void Load()
    {
        Init(GameUtils.LoadDataFromFile(file, type, false));
    }
}

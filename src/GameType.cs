/// <summary>
/// Edition switch; GameCtrl maps Demo to level limit 1 and Full to 4.
/// </summary>
public enum GameType{
    Full,
    Demo
};

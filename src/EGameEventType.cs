/// <summary>
/// Kinds of game event: an attack or a cargo drop.
/// </summary>
public enum EGameEventType {
    attack, cargodrop
}

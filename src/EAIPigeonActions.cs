/// <summary>
/// Pigeon AI actions for this assembly only, including flight stages and death.
/// </summary>
internal enum EAIPigeonActions
{
    idle,
    eat,
    flyaway,
    death,
    flydown,
    flying
}

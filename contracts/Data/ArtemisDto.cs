namespace Melmedex.Artemis.Contracts.Data
{
    /// <summary>
    /// The base of every data transfer object; JSON carries its concrete type as a discriminator.
    /// </summary>
    public abstract class ArtemisDto
    {
    }
}

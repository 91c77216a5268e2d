namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// A control or form that fills its texts from the string tables.
    /// </summary>
    public interface ITranslatable
    {
        void Translate();
    }
}

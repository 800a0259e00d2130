/*
 * An immutable width and height pair that compares by value. Its default is 0 by 0.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public readonly record struct DesktopSize
    {
        public DesktopSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }
}

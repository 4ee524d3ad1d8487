static partial class Szenen
{
    static void Landschaft() { }
    static void GeisterVilla() { }
}

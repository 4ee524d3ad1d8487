static partial class Szenen
{
    static void Galgenspiel() { }
    static void Landschaft() { }
    static void GeisterVilla() { }
}

// Stand-in for the BestHTTP plug-in's JSON namespace (BestHTTP.JSON), which three files of the
// teen patti tables import; nothing of it is called.
namespace BestHTTP.JSON
{
    public static class Json
    {
    }
}

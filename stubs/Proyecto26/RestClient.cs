// Stand-in for the Proyecto26 REST client library (RestClient type only), written for this project.
namespace Proyecto26
{
    public static class RestClient { }
}

// Stand-in for Stan's Assets Google Analytics SDK entry point (SA.Analytics.Google.Manager):
// gives the shared Client that sends hits to Google Analytics.
namespace SA.Analytics.Google
{
    public static class Manager
    {
        private static readonly Client client = new Client();

        /// <summary>The client every hit is sent through.</summary>
        public static Client Client
        {
            get { return client; }
        }
    }
}

namespace Talrora.Net
{
    // tweet_time_bonus
    public class ReqTweetTimeBonus : ReqApiBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrora.Net.ReqTweetTimeBonus"/> class.
        /// </summary>
        public ReqTweetTimeBonus () {
        }
    
        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <value>The name of the API.</value>
        public override string ApiName {
            get {
                return "tweet_time_bonus";
            }
        }
    
        /// <summary>
        /// Gets a value indicating whether this instance is sync.
        /// </summary>
        /// <value><c>true</c> if this instance is sync; otherwise, <c>false</c>.</value>
        public override bool IsSync {
            get {
                return true;
            }
        }
    }
}

/*
 * Holds whether a new more-apps link exists, fixed at construction.
 */
namespace SimulateAcc
{
    public class GetMoreAppURLRespone
    {
        public bool IsHasNewURL;
        public GetMoreAppURLRespone(bool isHasNewUrl)
        {
            IsHasNewURL = isHasNewUrl;
        }
    }
}

/*
 * Two coroutines talk to the web API: RefreshCapooCollection fetches the character collection
 * list, and GainNewCapoo posts an empty JSON body to the gacha endpoint and stores the reply for
 * the caller to read.
 */
using Alien;
using System.Collections;
using System.Collections.Generic;


public class CapooCollection
{
    public List<CharacterCollection> characterCollections;
    public NormalResponse<string> gachaResponse;
    public IEnumerator RefreshCapooCollection()
    {
        var url = WebApiManager.Instance.API_RefreshCapooCollection();

        var requestInfo = WebAPI.Get(url);
        yield return requestInfo;

        var responseInfo = WebAPI.GetResponse(requestInfo);
        yield return responseInfo;
        // On a failed request, and on a reply with success false, characterCollections keeps its
        // previous value, which may still be null.
        if (responseInfo)
        {
            var result = CommonUtility.FromJson<NormalResponse<List<CharacterCollection>>>(responseInfo.text);

            if (result.success == true)
            {
                characterCollections = result.data;
            }
        }
    }

    public IEnumerator GainNewCapoo()
    {
        var url = WebApiManager.Instance.API_GainNewCapooGacha();
        var requestInfo = WebAPI.Post(url, "{}");
        yield return requestInfo;

        var responseInfo = WebAPI.GetResponse(requestInfo);
        yield return responseInfo;

        if (responseInfo)
        {
            gachaResponse = CommonUtility.FromJson<NormalResponse<string>>(responseInfo.text);
        }
    }

}

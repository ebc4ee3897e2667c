/*
 * Two coroutines fetch data from the web API: RefreshAppUserInfo loads the user info into
 * appUserInfo, and CountGameTime posts an empty JSON body and stores the reply; callers read the
 * fields after the coroutine finishes.
 */
using Alien;
using System.Collections;
using System.Collections.Generic;

public class CapooAppInfo
{
    public CapooAppUserInfo appUserInfo;
    public NormalResponse<string> countGameTimeResponse;
    public IEnumerator RefreshAppUserInfo()
    {
        var url = WebApiManager.Instance.API_AppUserInfo();
        var requestInfo = WebAPI.Get(url);
        yield return requestInfo;

        var responseInfo = WebAPI.GetResponse(requestInfo);
        yield return responseInfo;
        if (responseInfo)
        {
            var result = CommonUtility.FromJson<NormalResponse<CapooAppUserInfo>>(responseInfo.text);

            // A reply with success false leaves appUserInfo as it was; only a failed request
            // resets it to an empty object.
            if (result.success == true)
            {
                appUserInfo = result.data;
            }
        }
        else
        {
            appUserInfo = new CapooAppUserInfo();
        }
    }


    public IEnumerator CountGameTime()
    {
        var url = WebApiManager.Instance.API_AppTimeCount();
        var requestInfo = WebAPI.Post(url, "{}");
        yield return requestInfo;

        var responseInfo = WebAPI.GetResponse(requestInfo);
        yield return responseInfo;

        if (responseInfo)
        {
            countGameTimeResponse = CommonUtility.FromJson<NormalResponse<string>>(responseInfo.text);
        }
        else
        {
            // A failed request still leaves a non-null response object to read.
            countGameTimeResponse = new NormalResponse<string>();
        }
    }

}

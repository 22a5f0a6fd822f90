/*
 * Startup advert viewer that steps through GameMain.mail.EventList and shows, one at a time, each
 * event flagged isShowStartUp whose image is available. OnActive starts before the first entry and
 * calls OnCloseClick. That call advances to the next advert, or closes the panel when none remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartUpAD : GameUI
{
    public UITexture image;

    private List<GameMail.Data> eventList;
    private int nowID;

    public override void OnActive()
    {
        base.OnActive();
        nowID = -1;
        eventList = GameMain.mail.EventList;
        OnCloseClick();
    }

    bool ShowNextAD()
    {
        nowID++;
        // Example: given entries A without the flag, B flagged with no image and C flagged with an
        // image, A and B are skipped and C is shown.
        while(nowID < eventList.Count)
        {
            if(eventList[nowID].isShowStartUp)
            {
                image.mainTexture = null;
                Texture2D img = GameMain.mail.GetImage(eventList[nowID].adImageMD5);
                if(img!=null)
                {
                    image.mainTexture = img;
                    return true;
                }
            }
            nowID++;
        }
        return false;
    }

    public void OnADClick()
    {
        if (eventList[nowID] == null)
            return;
        // Only events marked isRedirect react to a click, and the panel is popped before the
        // redirect runs.
        if (!eventList[nowID].isRedirect)
            return;
        ui.PopAndInactivePanel<StartUpAD>();
        GameMain.mail.Redirect(eventList[nowID]);
    }

	public void OnCloseClick()
	{
        if(!ShowNextAD())
            ui.PopAndInactivePanel<StartUpAD>();
	}
}

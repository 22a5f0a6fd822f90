/*
 * Reward popup that shows the icon and count from its Data. It closes itself after showTime
 * seconds or on OK, then runs the Data callback. Callers fill data before pushing the panel, as
 * RateBox does.
 */
using UnityEngine;

public class GiftGetBox : GameUI
{
    public UISprite giftIcon;
    public UILabel giftCountLabel;

    private Data _data = new Data();
    public Data data
    {
        get { return _data; }
        set { _data = value; }
    }

    public float showTime = 3f;
    private float passTime=0;
    public AudioClip openAudio;

    public override void OnActive()
    {
        base.OnActive();
        passTime = 0f;
        AudioCenter.PlaySound(openAudio);
        if (data == null)
            return;
        giftIcon.spriteName = data.icon;
        giftCountLabel.text = string.Format("{0}", data.count);
    }

    void Update()
    {
        // Unscaled time keeps the countdown running while Time.timeScale is zero.
        passTime += Time.unscaledDeltaTime;
        if (passTime >= showTime)
            OnOKClick();
    }

    public void OnOKClick()
    {
        ui.PopAndInactivePanel<GiftGetBox>();
        if (data.callback != null)
            data.callback();
        passTime = 0f;
    }

    public class Data
    {
        public string icon;
        public int count;
        public UICallback callback;
    }
}

/*
 * Loads a remote image into a UI Image when enabled, fades it in, and reports its state to a
 * manager that tracks active, inactive and cleaned items. Setup must come first: Enable, Disable
 * and Clean do nothing until a url is set. Load starts a download. OnLoadFromURL then builds the
 * sprite and reapplies whichever state was requested while the download was pending.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LazyloadingComponent : MonoBehaviour
{
	#region ENUMS AND VARIABLES

	[Header("Sprite properties")]
	public Color color = Color.white;
	public Vector2 pivot = new Vector2(0.5f, 0.5f);
	public float pixelsPerUnit = 100.0f;
	public int extrude = 1;
	public SpriteMeshType spriteMeshType;

	public UnityEvent onDownload;
	public UnityEvent onFail;
	public UnityEvent onLoad;
	public UnityEvent onDisable;

	private string url;
	private Image image;

	private const float RGBA16_BYTES = 2f;
	private const float RGBA32_BYTES = 4f;

	private Sprite sprite;
	private Texture2D texture;

	private LazyloadingMgr lazyMgr;

	/// <summary>
	/// Estimated decoded bytes at four per pixel; zero after Unload.
	/// </summary>
	private float _memoryUsed;
	public float memoryUsed { 
		get { 
			return _memoryUsed;
		} 
	}

	private bool m_isDestroyed;
	private bool m_isDisabled;
	private bool m_isCleaned;
	#endregion

	#region PUBLIC TRIGGERS
    private void OnDestroy()
    {
		// The flag is set before Clean so a download that finishes later is ignored.
		m_isDestroyed = true;
        Clean();
    }
	public void Setup(string url, Image image)
	{
        this.url = url;
        this.image = image;

        lazyMgr = LazyloadingMgr.instance;
	}

	public void Enable()
	{
        if(this.url != null)
        {
            m_isDisabled = false;
            m_isCleaned = false;

            // Only a missing texture triggers a download; a re-enabled component keeps its image.
            if(texture == null)
            {
                Load();
            }

            lazyMgr.SetActive(this);
        }
	}

    public void Disable()
	{
		if (this.url != null)
		{
			m_isDisabled = true;
			m_isCleaned = false;
			lazyMgr.SetInactive(this);

			if (onDisable != null)
			{
				onDisable.Invoke();
			}
		}

    }

    public void Clean()
    {
        if (this.url != null)
        {
            m_isCleaned = true;
            lazyMgr.Clean(this);

            if (onDisable != null)
            {
                onDisable.Invoke();
            }
        }
    }

    public void Load()
    {
        SetTransparent();

        if(onLoad != null)
        {
            onLoad.Invoke();
        }

        ResourcesMgr.instance.LoadFromURL(
            this.url,
            DownloaderMgr.TypeResource.IMAGE,
            OnLoadFromURL,
            false
        );
    }
	
    public void Unload()
    {
        image.sprite = null;

        Destroy(sprite);
        Destroy(texture);

        sprite = null;
        texture = null;

        _memoryUsed = 0;
    }

    public void RefreshUI()
    {
		// Without a sprite, the image keeps the zero alpha set by SetTransparent.
		if(image.sprite != null)
        	image.color = color;
    }

	#endregion

	#region CALLBACKS

	private void OnLoadFromURL(DownloadableObject obj)
	{
        // A result for a different url belongs to an earlier Setup and is dropped.
        if(m_isDestroyed || (obj != null && obj.Url != url))
        {
            return;
        }
        if (obj != null)
        {
			bool res = UpdateSprite(obj);
			if (res)
			{
				// The tween carries this component as its id, so SetTransparent can kill it when a
				// new load begins.
				DOTween.ToAlpha(() => image.color, x => image.color = x, color.a, 0.3f).SetId(this);

				if (onDownload != null)
				{
					onDownload.Invoke();
				}
			}
			else
			{
				if (onFail != null)
				{
					onFail.Invoke();
				}
			}
        }
        else
        {
            if (onFail != null)
            {
                onFail.Invoke();
            }
        }

        // Cleaned wins over disabled, so a Clean made during the download stays in effect.
        if (m_isCleaned)
        {
            lazyMgr.Clean(this);
        }
        else if (m_isDisabled)
        {
            lazyMgr.SetInactive(this);
        }
        else
        {
            lazyMgr.SetActive(this);
        }
    }

	private bool UpdateSprite(DownloadableObject obj)
	{
		bool res = false;
		if (image.sprite == null)
		{
			texture = obj.GetTexture2D();

			if (texture != null)
			{
				sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), pivot, pixelsPerUnit, (uint)extrude, spriteMeshType);
				sprite.texture.filterMode = FilterMode.Bilinear;
				image.sprite = sprite;
				// A 512 x 256 texture counts as 512 * 256 * 4 = 524288 bytes.
				_memoryUsed = texture.width * texture.height * RGBA32_BYTES;
				obj.Dispose();
				res = true;
			}
		}
		else
		{
			// When a sprite is already shown, its texture is handed to the download object instead
			// of a new sprite being built, and _memoryUsed stays as it was.
			obj.GetTexture2D(image.sprite.texture);
			obj.Dispose();
			res = true;
		}

		return res;
	}
    
    private void SetTransparent()
    {
		DOTween.Kill(this, false);

		Color c = color;
        c.a = 0.0f;
        image.color = c;
    }
    #endregion
}

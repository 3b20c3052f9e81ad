/*
 * Reads the developer blog RSS feed in Awake and turns each entry into a sanitized NewsItem. It
 * then builds one view per item under the content area. Awake fills the list and sets _isFeed, and
 * the next Update calls Populate. Populate instantiates the views and starts a coroutine that
 * adjusts and activates them one frame later, then sets _isInit so this work runs only once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ERA;

public class NewsContentCreator : MonoBehaviour 
{
	[SerializeField]
	private NewsItemView _newsItemViewPrefab;
	[SerializeField]
	private Transform _contentArea;

	[SerializeField]
	private List<NewsItem> _itemList = new List<NewsItem>();
	[SerializeField]
	private List<NewsItemView> _viewList = new List<NewsItemView>();

	rssreader _reader;

	bool _isFeed = false;

	bool _isInit = false;

	private void Awake()
	{
		ReadRSS();
	}

	private void Start()
	{
		
	}

	private void Update()
	{
		if(_isFeed && !_isInit)
		{
			_isFeed = false;
			Populate();
		}
	}

	private void ReadRSS()
	{
		_reader = new rssreader("http://community.game-site.example/index.php?forums/developer-blog.8/index.rss");
		foreach(rssreader.items item in _reader.rowNews.item)
		{
			NewsItem news = new NewsItem();
			news.title = item.title;
			news.content = item.content;
			news.link = item.link;

			news.SanitizeContent();

			_itemList.Add(news);
		}

		_isFeed = true;
	}

	private void Populate()
	{
		for(int i = 0; i < _itemList.Count; i++)
		{
			GameObject newsItemObj = GameObject.Instantiate(_newsItemViewPrefab.gameObject) as GameObject;
			NewsItemView itemView = newsItemObj.GetComponent<NewsItemView>();

			itemView.item = _itemList[i];
			itemView.transform.SetParent(_contentArea);

			_viewList.Add(itemView);
		}

		StartCoroutine(CoRtnSetItems());
	}

	private IEnumerator CoRtnSetItems()
	{
		yield return null;

		if(!_isInit)
		{
			for(int i = 0; i < _viewList.Count; i++)
			{
				var pos = _viewList[i].transform.localPosition;

				// SetParent keeps the world placement by default, which can change the view's
				// local scale and z. Both are reset here so that each view sits at unit scale on
				// the content plane.
				_viewList[i].rectTransform().localScale = Vector3.one;
				_viewList[i].transform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
				_viewList[i].gameObject.SetActive(true);
			}
			_isInit = true;
		}
	}
}

/*
 * Shows one endpoint's bindings as a scrolling column of pooled BindingEntry rows and writes each
 * edit back through Configurator. SetSourceEndpointTile loads the tile's suggested list, user list
 * and target. UpdateBindings then returns every row to the pool and builds one row per binding
 * whose type is not Unknown. Rows report edits through UpdateBinding and RemoveBinding, which save
 * and rebuild, so each committed edit redraws the whole column.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;


public class BindingConfigPanel : MonoBehaviour
{
    public BindingEntry bindingEntryTemplate;
    public ScrollRect   bindingEntriesScrollView;

    /// <summary>
    /// Created in Start only when both inspector references are set; while it is null,
    /// AddBindingEntry adds nothing and releases are skipped.
    /// </summary>
    ObjectPool<BindingEntry> _bindingEntryPool;
    readonly Stack<BindingEntry> _usedBindingEntries = new Stack<BindingEntry>();

    /// <summary>
    /// Null means the endpoint has no edits of its own and the suggested list is shown; the first
    /// edit copies the suggested list into it.
    /// </summary>
    List<Binding> _userBindings = new List<Binding>();
    List<Binding> _suggestedBindings = new List<Binding>();

    VerticalLayoutGroup _bindingTilesContent;
    EndpointTarget _endpointTarget;
    /// <summary>
    /// Set during a rebuild, so that control callbacks fired while rows are filled in return early
    /// instead of editing and saving the list mid-rebuild.
    /// </summary>
    bool _updatingBindings;


    void Start()
    {
        if (!bindingEntryTemplate)
        {
            Debug.LogWarning("Can't add binding config tiles - `bindingEntryTemplate` is null");

            return;
        }

        if (!bindingEntriesScrollView)
        {
            Debug.LogWarning("Can't add binding config tiles - `bindingEntriesScrollView` is null");

            return;
        }

        // The rows' parent is the first VerticalLayoutGroup found on or under the scroll view.
        _bindingTilesContent = bindingEntriesScrollView.GetComponentInChildren<VerticalLayoutGroup>();
        // Taking a row activates it and releasing deactivates it; the pool keeps up to 20 released
        // rows and destroys any further ones, and releasing a row twice throws.
        _bindingEntryPool = new ObjectPool<BindingEntry>
        (
            () => Instantiate(bindingEntryTemplate, _bindingTilesContent.transform, true),
            takenObject => takenObject.gameObject.SetActive(true),
            releasedObject => releasedObject.gameObject.SetActive(false),
            Destroy,
            true,
            2,
            20
        );

        UpdateBindings();
    }

    void ReleaseUsedBindingEntries()
    {
        foreach (var bindingEntry in _usedBindingEntries)
            _bindingEntryPool?.Release(bindingEntry);

        _usedBindingEntries.Clear();
    }

    void AddBindingEntry(int insertPosition, Binding binding)
    {
        if (_bindingEntryPool == null)
            return;

        if (bindingEntryTemplate == null)
        {
            Debug.LogError("Couldn't add binding config tile - `bindingEntryTemplate` is null");

            return;
        }

        if (_bindingTilesContent == null)
        {
            Debug.LogError("Couldn't add binding config tile - `_bindingTilesContent` is null");

            return;
        }

        var item = _bindingEntryPool.Get();
        _usedBindingEntries.Push(item);
        // The row's sibling index is its position in the column, which RemoveBinding and
        // UpdateBinding later read back as the index into _userBindings.
        item.transform.SetSiblingIndex(insertPosition);
        item.gameObject.SetActive(true);
        item.SetEndpointTarget(_endpointTarget);
        item.SetBinding(binding, false);
        item.SetEndpointTarget(_endpointTarget);
    }

    void FixSpringyScrollView()
    {
        if (!bindingEntriesScrollView)
            return;

        // Elastic only in a frame where the mouse wheel moved and clamped otherwise, so the
        // content springs past its ends only while scrolling.
        bindingEntriesScrollView.movementType =
            Input.mouseScrollDelta != Vector2.zero
                ? ScrollRect.MovementType.Elastic
                : ScrollRect.MovementType.Clamped;
    }


    void Update()
    {
        FixSpringyScrollView();
    }

    public void RefreshLayout()
    {
        if (!bindingEntriesScrollView)
            return;

        // Turning the ScrollRect off and on makes it refresh against the resized content before
        // the endpoint tiles are laid out again.
        bindingEntriesScrollView.enabled = false;
        bindingEntriesScrollView.enabled = true;

        Configurator.GetInstance().RebuildEndpointTilesLayout();
    }

    public void OnAddBinding()
    {
        _userBindings ??= new List<Binding>(_suggestedBindings ?? new List<Binding>());
        _userBindings.Add(Binding.ForNew());
        SaveBindings();
    }

    public void OnResetBindings()
    {
        // Null is passed to Configurator as the user list, and the rebuild then falls back to the
        // suggested bindings.
        _userBindings = null;
        SaveBindings();
    }

    void UpdateBindings()
    {
        if (_updatingBindings)
            return;

        _updatingBindings = true;

        ReleaseUsedBindingEntries();

        // prefer `_userBindings` over `_suggestedBindings`
        var bindings = _userBindings ?? _suggestedBindings ?? new List<Binding>();
        var sourceBindings = new List<Binding>(bindings);

        var index = 0;
        sourceBindings
            .Where(binding => binding.type != BindingType.Unknown)
            .ForEach(binding => AddBindingEntry(index++, binding));

        RefreshLayout();

        _updatingBindings = false;
    }

    public void SetSourceEndpointTile(EndpointTile tile)
    {
        _suggestedBindings = tile.SuggestedBindings;
        _userBindings = tile.UserBindings;
        _endpointTarget = tile.target;

        UpdateBindings();
    }

    void SaveBindings()
    {
        Configurator.GetInstance().UpdateBinding(_endpointTarget, _userBindings);

        UpdateBindings();
    }

    public void RemoveBinding(BindingEntry bindingEntry)
    {
        if (_updatingBindings)
            return;

        // The suggested list is copied first, so the edit goes into the endpoint's own list and
        // the suggested list stays unchanged.
        _userBindings ??= new List<Binding>(_suggestedBindings ?? new List<Binding>());

        var entryIndex = bindingEntry.transform.GetSiblingIndex();
        _userBindings.RemoveAt(entryIndex);
        SaveBindings();
    }

    public void UpdateBinding(BindingEntry bindingEntry, Binding binding)
    {
        if (_updatingBindings)
            return;

        _userBindings ??= new List<Binding>(_suggestedBindings ?? new List<Binding>());

        var entryIndex = bindingEntry.transform.GetSiblingIndex();
        _userBindings[entryIndex] = binding;
        SaveBindings();
    }
}

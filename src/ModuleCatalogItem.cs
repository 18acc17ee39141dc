/*
 * A catalog entry that shows a module prefab's name and description and spawns a copy of that
 * prefab when dragged. Beginning a drag instantiates the prefab under the rack canvas at the
 * pointer. The begin, drag and end events are then forwarded to the copy's
 * ModuleInterfacingHandler, so the copy is placed by the same code as modules already on the rack.
 * Every drag step does nothing while the rack is locked, and a plain click only shows the
 * click-drag hint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ModuleCatalogItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public ModuleInterfacingHandler modulePrefab;
    public Image moduleImage;

    /// <summary>
    /// Most recent copy spawned by this entry; later drag events are forwarded to it.
    /// </summary>
    private ModuleInterfacingHandler spawnedModule;

    public TextMeshProUGUI moduleDescrip;
    public TextMeshProUGUI moduleName;

    void Start()
    {
        if (modulePrefab)
        {
            ModuleBase mBase = modulePrefab.GetComponent<ModuleBase>();
            if (mBase)
            {
                moduleDescrip.text = mBase.moduleDescription;
                moduleName.text = mBase.moduleName;
            }
        }
    }

    void Update()
    {
        
    }

    public void OnBeginDrag(PointerEventData data)
    {
        if(LevelManager.manager.rackLocked)
        {
            return;
        }

        if (modulePrefab)
        {
            AudioManager.manager.playModuleSpawn();

            GameObject spawnedModuleObj = Instantiate(modulePrefab.gameObject);
            spawnedModule = spawnedModuleObj.GetComponent<ModuleInterfacingHandler>();

            // Passing false keeps the prefab's local layout values instead of its world placement,
            // and the position is then set to the pointer.
            spawnedModuleObj.transform.SetParent(LevelManager.manager.rackCanvas.transform, false);
            spawnedModuleObj.transform.position = data.position;

            // The copy runs the same begin-drag checks as a module already on the rack.
            spawnedModule.OnBeginDrag(data);
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (LevelManager.manager.rackLocked)
        {
            return;
        }

        if (spawnedModule)
        {
            spawnedModule.OnDrag(data);
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        if(LevelManager.manager.rackLocked)
        {
            return;
        }

        if (spawnedModule)
        {
            spawnedModule.OnEndDrag(data);
        }
    }

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        LevelManager.manager.showClickDragIndicator();
    }
}

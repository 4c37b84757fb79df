using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A role in the character screen's list, named by its role index: a click selects the role and
/// highlights the cell; Reset takes the highlight off.
/// </summary>
public class RoleItemCell : MonoBehaviour
{
    public GameObject Highlight;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            // SelectedRole resets the cell picked before, so this one is highlighted after it.
            GetComponentInParent<ChangeRoleView>().SelectedRole(int.Parse(name));
            Highlight.SetActive(true);
        });
    }

    public void Reset()
    {
        Highlight.SetActive(false);
    }
}

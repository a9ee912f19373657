/*
 * Keeps the navigation menu as a flat list of MainMenuItem and looks up items by Id or Name with
 * linear searches that return the first match. An item belongs to a group when its Pid equals that
 * group's id as a string.
 */
using Shared.Models;


namespace Frontend.Web.Data;
public class MainMenuModel : BaseModel
{
    public List<MainMenuItem> MainMenuItemsList = new();

    public int FindIndexById(int id)
    {
        int index = MainMenuItemsList.FindIndex(p => p.Id == id.ToString());
        if (index >= 0)
            return index;
        else
            return -1;
    }

    public int FindIndexById(string idStr)
    {
        int index = MainMenuItemsList.FindIndex(p => p.Id == idStr);
        if (index >= 0)
            return index;
        else
            return -1;
    }

    public int FindIndexByName(string name)
    {
        int index = MainMenuItemsList.FindIndex(p => p.Name == name);
        return index;
    }

    /// <summary>
    /// Returns an empty string when no item has that name.
    /// </summary>
    public string FindIdByName(string name)
    {
        string id = "";
        int index = MainMenuItemsList.FindIndex(p => p.Name == name);
        if (index != -1)
            id = MainMenuItemsList[index].Id;

        return id;
    }

    /// <summary>
    /// A known name sets a base of 0, 20, 30, 40, 80 or 90, and index is added to it. For example,
    /// "Settings" with index 3 gives 40 + 3 = "43". An unknown name keeps base 0, so it yields the
    /// same id as "Favorits".
    /// </summary>
    public string GetMenuGroupIdByName(string name, int index = 0)
    {
        int hundred = 0;
        int zero = 0;

        switch (name)
        {
            case "Favorits":
                hundred = 0;
                break;
            case "Encoder Information":
                hundred = 20;
                break;
            case "Calibration":
                hundred = 30;
                break;
            case "Settings":
                hundred = 40;
                break;
            case "Tools":
                hundred = 80;
                break;
            case "Help":
                hundred = 90;
                break;
        }

        int groupId = zero + hundred + index;
        return groupId.ToString();
    }

    /// <summary>
    /// Uses index 0, so "Tools" counts the items whose Pid is exactly "80".
    /// </summary>
    public int GetNumberOfItemInGroup(string groupName)
    {
        string groupId = GetMenuGroupIdByName(groupName);
        int count = 0;
        foreach (var item in MainMenuItemsList)
        {
            if (item.Pid == groupId)
                count++;
        }

        return count;
    }
}

using System;

// One model of the stage table: MdlMgr loads Resources "prefab/" + mdl_name.
[Serializable]
public class mdl_list
{
	public	string	mdl_name;
	public	ulong	flg;					// MdlInfo.MdlFlg
	public	int		kasenchu_mdl = -1;		// the model's default pole (-1: none)
}

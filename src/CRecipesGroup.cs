/*
 * Builds a named group of recipes. The constructor registers the group in the global GRecipeGroups
 * list, creating that list on first use. It then tags each recipe with the group id and adds each
 * recipe to every given auto builder. The passed params array itself is stored as m_recipes.
 */
using System.Collections.Generic;

public class CRecipesGroup
{
	public string				m_groupId;
	public CRecipe[]			m_recipes;

	public CRecipesGroup(string groupId, CItem_MachineAutoBuilder[] autobuilders, params CRecipe[] recipes)
	{
		if (GRecipeGroups.RecipesGroups == null)
			GRecipeGroups.RecipesGroups = new List<CRecipesGroup>();

		GRecipeGroups.RecipesGroups.Add(this);
		m_groupId = groupId;
		m_recipes = recipes;

		for (int i = 0; i < recipes.Length; i++)
		{
			m_recipes[i].m_groupId = groupId;
			for (int j = 0; j < autobuilders.Length; j++)
				autobuilders[j].m_recipes.Add(m_recipes[i]);
		}
	}
}

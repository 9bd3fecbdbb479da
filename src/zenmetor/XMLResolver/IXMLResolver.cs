/*
 * Resolves a dictionary of input values against a rules string, returning a string-keyed
 * dictionary.
 */
using System.Collections;
using System.Collections.Generic;
namespace Zenmetor.XMLResolver {
    public interface IXMLResolver
    {
        IDictionary<string, object> Resolve(IDictionary<string, object> inputValues, string rules);
    }
}

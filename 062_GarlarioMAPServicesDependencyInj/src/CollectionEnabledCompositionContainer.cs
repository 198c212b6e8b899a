/*
 * Extends a MEF composition container so that an import of IEnumerable of some contract is
 * answered, when nothing else matches, with one export of a typed list that holds every export of
 * the element contract. Each lookup first goes to the base container. Only when the base returns
 * nothing and the contract name begins with the IEnumerable name does the override go further: it
 * cuts out the element contract, rewrites the import's constraint to match it, and fetches the
 * element exports through this same override, so nested enumerables are handled recursively. The
 * list's element type comes from the first value or, failing that, from parsing the contract name
 * and searching the loaded assemblies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Garlario.MAP.Services.DependencyInjection.MEF
{
    public class CollectionEnabledCompositionContainer : CompositionContainer
    
    {
        /// <summary>
        /// Prefix of the MEF contract name for IEnumerable imports; MEF writes generic arguments in
        /// parentheses, as in System.Collections.Generic.IEnumerable(Foo.IBar).
        /// </summary>
        private const string EnumerableTypeName = "System.Collections.Generic.IEnumerable";
        
        /// <summary>
        /// The lazy typeName stops at the first opening parenthesis and the greedy argumentList
        /// runs to the last closing one, so Foo.IRepo(Foo.Item) gives typeName Foo.IRepo and
        /// argumentList Foo.Item.
        /// </summary>
        private static readonly Regex GenericRegex = new Regex(@"(?<typeName>.*?)\((?<argumentList>.*)\)", RegexOptions.Compiled);

        public CollectionEnabledCompositionContainer()
        {

        }

        public CollectionEnabledCompositionContainer(params ExportProvider[] providers)
            : base(providers)
        {

        }

        public CollectionEnabledCompositionContainer(CompositionOptions compositionOptions, params ExportProvider[] providers)
            : base(compositionOptions, providers)
        {

        }

        public CollectionEnabledCompositionContainer(ComposablePartCatalog catalog, params ExportProvider[] providers)
            : base(catalog, providers)
        {

        }

        public CollectionEnabledCompositionContainer(ComposablePartCatalog catalog, bool isThreadSafe, params ExportProvider[] providers)
            : base(catalog, isThreadSafe, providers)
        {
        }

        public CollectionEnabledCompositionContainer(ComposablePartCatalog catalog, CompositionOptions compositionOptions, params ExportProvider[] providers)
            : base(catalog, compositionOptions, providers)
        {
        }

        /// <summary>
        /// Copies an import constraint expression and swaps every string constant equal to the old
        /// contract name for the new one, so the element import keeps the original's other
        /// conditions but matches the element contract.
        /// </summary>
        class ContractReplacementVisitor : ExpressionVisitor
        {
            public string OldContractName { get; }
            public string NewContractName { get; }

            public ContractReplacementVisitor(string oldContractName, string newContractName)
            {
                OldContractName = oldContractName;
                NewContractName = newContractName;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                if (object.Equals(node.Value, OldContractName))
                {
                    return Expression.Constant(NewContractName, typeof(string));
                }

                return base.VisitConstant(node);
            }
        }

        protected override IEnumerable<Export> GetExportsCore(ImportDefinition definition, AtomicComposition atomicComposition)
        {
            // Whenever the base result is non-empty it is returned unchanged, so real exports,
            // including an explicitly exported collection, win over a synthesized list.
            var existingExports = base.GetExportsCore(definition, atomicComposition);

            if (existingExports.Any())
            {
                return existingExports;
            }

            if (definition.ContractName.StartsWith(EnumerableTypeName))
            {
                // Skips the prefix and the opening parenthesis, then drops the closing one: for
                // System.Collections.Generic.IEnumerable(Foo.IBar) the start is the prefix length
                // plus 1 and the length is the total minus the prefix minus 2, which leaves
                // Foo.IBar.
                var innerContract = definition.ContractName.Substring(
                    EnumerableTypeName.Length + 1, 
                    definition.ContractName.Length - EnumerableTypeName.Length - 2);
                var innerExports = CreateInnerExports(definition, atomicComposition, innerContract);

                // Reading this export's Value below creates the first element's instance now,
                // before anyone asks for the list.
                var firstInnerExport = innerExports.FirstOrDefault();
                // The list's element type is taken from the interface of the first value whose
                // full name equals the element contract, else rebuilt from the contract name.
                if (firstInnerExport != null && firstInnerExport.Value != null)
                {
                    var exportType = firstInnerExport.Value.GetType().GetInterfaces()
                        .SingleOrDefault(t => t.FullName == innerContract) ?? GetTypeFromContract(innerContract);
                    return CreateListExport(definition, exportType, innerExports);
                }
                else
                {
                    var exportType = GetTypeFromContract(innerContract);
                    return CreateListExport(definition, exportType, innerExports);
                }
            }

            // A non-enumerable contract with no base exports falls through with the empty result.
            return existingExports;
        }

        /// <summary>
        /// Builds a ZeroOrMore import for the element contract, keeping the original recomposable
        /// and prerequisite flags, and resolves it through this override, so the base container
        /// answers first and an element contract that is itself an IEnumerable is expanded in turn.
        /// </summary>
        private IEnumerable<Export> CreateInnerExports(ImportDefinition definition, AtomicComposition atomicComposition, string innerContract)
        {
            var innerDefinition = new ImportDefinition(
                new ContractReplacementVisitor(definition.ContractName, innerContract).Visit(definition.Constraint) as Expression<Func<ExportDefinition, bool>>,
                innerContract,
                ImportCardinality.ZeroOrMore,
                definition.IsRecomposable,
                definition.IsPrerequisite);
            return GetExportsCore(innerDefinition, atomicComposition);
        }

        /// <summary>
        /// Turns a contract name back into a Type: the generic form is split at commas, each
        /// argument is resolved recursively, and the open type is looked up by its backtick arity
        /// name; for example, Foo.IRepo(Foo.Item) looks up Foo.IRepo`1 and closes it over Foo.Item.
        /// </summary>
        private Type GetTypeFromContract(string contract)
        {
            var match = GenericRegex.Match(contract);
            if (match.Success)
            {
                var baseType = match.Groups["typeName"].Value;
                var args = match.Groups["argumentList"].Value.Split(',').Select(GetTypeFromContract).ToArray();
                return GetTypeByFullName($"{baseType}`{args.Length}").MakeGenericType(args);
            }
            return GetTypeByFullName(contract);
        }

        /// <summary>
        /// Returns the first type with this full name across the non-dynamic assemblies loaded in
        /// the app domain, in their enumeration order; assemblies that raise
        /// ReflectionTypeLoadException are skipped, and null comes back when nothing matches.
        /// </summary>
        private static Type GetTypeByFullName(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                try
                {
                    var type = assembly.GetType(fullName, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
                catch (System.Reflection.ReflectionTypeLoadException)
                {

                }
            }
            return null;
        }

        /// <summary>
        /// Returns one export under the original enumerable contract whose value is built only when
        /// Value is first read: a new List of the element type is created and filled by enumerating
        /// the element exports, which creates their instances as needed.
        /// </summary>
        private static IEnumerable<Export> CreateListExport(ImportDefinition definition, Type type, IEnumerable<Export> innerExports)
        {
            return new List<Export>
            {
                new Export(definition.ContractName, () =>
                {
                    var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
                    foreach (var innerExport in innerExports)
                    {
                        list.Add(innerExport.Value);
                    }
                    return list;
                })
            };
        }
    }
}

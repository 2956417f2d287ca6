/*
 * IHY overrides three IHL members. wC passes its arguments to the base wC only when As.GV returns
 * true for entry.G(). UD puts a new IYF in this.s and compares the schema name through OG.YB
 * against seven literals in a fixed order. It makes the s.i calls of the first literal that yields
 * true, then ten calls shared by every schema, and throws YT with code "500" when none yields
 * true. Each s.i call pairs a resource name with a comma-separated list of that name and dotted
 * child paths under it. DY reads no schema name and makes fixed eaw.i calls that list children one
 * level below deeper paths in those trees.
 */
namespace ixberia {
	/// <summary>
	/// Declares no fields of its own: this.s and eaw are declared outside this class body. Each
	/// override replaces a virtual or abstract member from the IHL chain, so a caller holding an
	/// IHL reference to an IHY runs these bodies.
	/// </summary>
	internal class IHY : IHL {

		/// <summary>
		/// Acts as a gate in front of the base wC. Source, target and entry go on unchanged, so the
		/// base logic sees exactly what this override received. Nothing is done to source or target
		/// here on either path, and the void return gives the caller no sign of which path was
		/// taken.
		/// </summary>
		public override void wC( jU source, GZU target, IKF entry ) {
			// The decision depends only on the entry; source and target play no part in it.
			// entry.G() is called once per invocation, and its result goes straight to As.GV
			// without being stored or changed.
			bool isEnabled = As.GV(entry.G());
			// When As.GV returns false the method ends here, so the base wC is skipped for that
			// entry and nothing the base version would do for it happens. The test false ==
			// isEnabled means the same as !isEnabled.
			if( false == isEnabled) return;
			// Reached only for entries that As.GV accepts. This is the method's last step, so any
			// work the base does runs after the check and nothing follows it here.
			base.wC(source,target,entry);
		}

		/// <summary>
		/// Rebuilds this.s for one schema. The name picks one of seven blocks through a nested
		/// if/else chain, and at most one of those blocks runs. The ten common calls after the
		/// chain then run for whichever name was accepted. All tables are string literals.
		/// Supporting another schema means adding one more else-if level before the final else that
		/// throws, and adding a resource to a schema means adding another s.i call inside that
		/// schema's block.
		/// </summary>
		public override void UD( string schemaName) {
			// The new IYF is assigned before the schema name is examined, so every UD call leaves
			// this.s pointing at a different instance than any earlier call left there. The
			// failing path replaces it too: when YT is thrown, this.s already refers to the new
			// IYF and none of this method's s.i calls has reached it.
			this.s = new IYF();
			// The variable name reads backwards from its use: isOtherSchema becomes true when
			// OG.YB returns false. The block below runs when OG.YB returns true for schemaName and
			// "InventoryManagement". If OG.YB returns true, isOtherSchema is false, the if holds
			// and the inventory block runs. If OG.YB returns false, isOtherSchema is true and
			// control falls to the else that tests "Maintenance". The same two-step pattern
			// repeats at each level, reusing this one variable.
			bool isOtherSchema = false == OG.YB(schemaName, "InventoryManagement");
			// Opens the largest block, one hundred thirty calls. In the calls here the second
			// argument starts with the same name as the first, then adds child paths that all
			// begin with that root name.
			if( false == isOtherSchema ) {
				// Shows the shape of the second argument used throughout: the resource name, then
				// comma-separated child paths written from the root with dot-joined segments. This
				// string holds twelve items, down to three-segment children such as
				// inventoryCompletedTransactions.lots.lotSerials.serialAttributeDFFs. Each nested
				// path here comes after its parent: lots, then lots.lotSerials, then
				// lots.lotSerials.serialAttributeDFFs. The trailing space and the uneven spacing
				// after commas are passed to s.i exactly as written.
				this.s.i("inventoryCompletedTransactions","inventoryCompletedTransactions, inventoryCompletedTransactions.dFFs, inventoryCompletedTransactions.projectCostDFFs, inventoryCompletedTransactions.lots,inventoryCompletedTransactions.lots.lotAttributeDFFs,inventoryCompletedTransactions.lots.lotStandardDFFs,inventoryCompletedTransactions.lots.lotSerials,inventoryCompletedTransactions.lots.lotSerials.serialAttributeDFFs,inventoryCompletedTransactions.lots.lotSerials.serialStandardDFFs, inventoryCompletedTransactions.serials, inventoryCompletedTransactions.serials.serialAttributeDFFs, inventoryCompletedTransactions.serials.serialStandardDFFs ");
				// Spacing inside these strings is not uniform. Here a space comes before the
				// comma, so cutting the text at that comma leaves the first item as
				// "costAccountingOverheadRules " with a trailing space. UD passes such spacing
				// unchanged, so tidying or adding spaces changes the exact text handed to s.i.
				this.s.i("costAccountingOverheadRules","costAccountingOverheadRules , costAccountingOverheadRules.OverheadRuleDetails");
				this.s.i("costAdjustments","costAdjustments, costAdjustments.AdjustmentDetail");
				this.s.i("cycleCountDefinitions","cycleCountDefinitions, cycleCountDefinitions.countCategories, cycleCountDefinitions.countCategoryItems, cycleCountDefinitions.countClasses, cycleCountDefinitions.DFF, cycleCountDefinitions.countItems , cycleCountDefinitions.countSubinventories ");
				// When a resource has no child paths, both arguments carry the same bare name, as
				// here. Many calls in every block use this form, for instance
				// financialOrchestrationTransferPrices and the run of recall entries further down.
				this.s.i("cycleCountSchedules","cycleCountSchedules");
				this.s.i("cycleCountSequenceDetails","cycleCountSequenceDetails, cycleCountSequenceDetails.DFF, cycleCountSequenceDetails.inventoryAttributesDFF, cycleCountSequenceDetails.history , cycleCountSequenceDetails.history.historySerials , cycleCountSequenceDetails.serials");
				this.s.i("financialOrchestrationTransferPrices","financialOrchestrationTransferPrices");
				this.s.i("inboundFiscalDocuments","inboundFiscalDocuments, inboundFiscalDocuments.fiscalDocumentLines, inboundFiscalDocuments.fiscalDocumentLines.fiscalDocumentSchedules");
				// One string mixes three spacing styles: commas with no space after them, with one
				// space, and with two. The items run from inboundShipments down to
				// shipmentLines.lots.lotSerials, which puts lots under shipmentLines and
				// lotSerials under lots. That makes the root plus three segments the deepest level
				// named for this resource.
				this.s.i("inboundShipments","inboundShipments,inboundShipments.shipmentHeaderDFFs,inboundShipments.shipmentLines, inboundShipments.shipmentLines.attachments, inboundShipments.shipmentLines.inventoryStripingDFF,  inboundShipments.shipmentLines.shipmentLineDFFs, inboundShipments.shipmentLines.lots, inboundShipments.shipmentLines.lots.lotSerials, inboundShipments.shipmentLines.packingUnits, inboundShipments.shipmentLines.serials ");
				this.s.i("inventoryAttributeTransactionRequests","inventoryAttributeTransactionRequests, inventoryAttributeTransactionRequests.lines");
				this.s.i("inventoryBusinessEventConfigurations","inventoryBusinessEventConfigurations");
				this.s.i("inventoryConsumptionAdvices","inventoryConsumptionAdvices , inventoryConsumptionAdvices.consumptionAdviceLines , inventoryConsumptionAdvices.consumptionAdviceLines.consumptionAdviceLots , inventoryConsumptionAdvices.consumptionAdviceLines.consumptionAdviceLots.consumptionAdviceLotsAndSerials,inventoryConsumptionAdvices.consumptionAdviceLines.consumptionAdviceSerials , inventoryConsumptionAdvices.consumptionAdviceLines.consumptionAdviceTransactions  ");
				this.s.i("inventoryCountTasks","inventoryCountTasks, inventoryCountTasks.costs, inventoryCountTasks.DFF, inventoryCountTasks.recallLotSerials, inventoryCountTasks.recallLots");
				this.s.i("inventoryItemLots","inventoryItemLots, inventoryItemLots.lotAttributeDFF , inventoryItemLots.lotStandardDFF");
				this.s.i("inventoryItemSerialNumbers","inventoryItemSerialNumbers, inventoryItemSerialNumbers.inventoryAttributesDFF , inventoryItemSerialNumbers.serialAttributeDFF , inventoryItemSerialNumbers.serialStandardDFF");
				this.s.i("inventoryMovementRequests","inventoryMovementRequests, inventoryMovementRequests.DFF , inventoryMovementRequests.lines , inventoryMovementRequests.lines.inventoryStripingDFF , inventoryMovementRequests.lines.DFF , inventoryMovementRequests.lines.projectDFF");
				// Child names differ between branches of the same tree. Under lots.lotSerials the
				// descriptive children are lotSerialAttributeDFFs and lotSerialStandardDFFs. Under
				// the top-level serials they are serialAttributeDFFs and serialStandardDFFs. Paths
				// for one resource therefore cannot be copied from a neighbour such as
				// inventoryCompletedTransactions without checking each segment against this
				// string.
				this.s.i("inventoryOnhandBalances","inventoryOnhandBalances, inventoryOnhandBalances.inventoryTrackingAttributes , inventoryOnhandBalances.lots, inventoryOnhandBalances.lots.lotAttributeDFFs , inventoryOnhandBalances.lots.lotStandardDFFs , inventoryOnhandBalances.lots.inventoryTrackingAttributes, inventoryOnhandBalances.lots.lotSerials, inventoryOnhandBalances.lots.lotSerials.lotSerialAttributeDFFs, inventoryOnhandBalances.lots.lotSerials.lotSerialStandardDFFs , inventoryOnhandBalances.serials , inventoryOnhandBalances.serials.serialAttributeDFFs ,inventoryOnhandBalances.serials.serialStandardDFFs ");
				this.s.i("inventoryReservations","inventoryReservations, inventoryReservations.serials");
				this.s.i("inventoryStagedTransactions","inventoryStagedTransactions , inventoryStagedTransactions.costs , inventoryStagedTransactions.dFFs , inventoryStagedTransactions.lots, inventoryStagedTransactions.lots.lotAttributeDFFs, inventoryStagedTransactions.lots.lotStandardDFFs, inventoryStagedTransactions.lots.lotSerials, inventoryStagedTransactions.lots.lotSerials.serialAttributeDFFs, inventoryStagedTransactions.lots.lotSerials.serialStandardDFFs, inventoryStagedTransactions.projectCostingDFFs, inventoryStagedTransactions.serials ,inventoryStagedTransactions.serials.serialAttributeDFFs ,inventoryStagedTransactions.serials.serialStandardDFFs , inventoryStagedTransactions.trackingAttributesDFF");
				this.s.i("transferOrders","transferOrders, transferOrders.transferOrderHeaderDFFs , transferOrders.transferOrderLines,  transferOrders.transferOrderLines.transferOrderDistributions, transferOrders.transferOrderLines.transferOrderDistributions.transferOrderDistributionDFFs, transferOrders.transferOrderLines.transferOrderDistributions.transferOrderDistributionProjectDFFs, transferOrders.transferOrderLines.transferOrderLineDFFs ");
				this.s.i("inventoryStagedReservations","inventoryStagedReservations");
				this.s.i("invoiceMatchingReceiptQuantityTransactions","invoiceMatchingReceiptQuantityTransactions");
				this.s.i("invoicesForLandedCostCharges","invoicesForLandedCostCharges, invoicesForLandedCostCharges.landedCostChargeReferencesForInvoiceLines");
				this.s.i("itemCosts","itemCosts, itemCosts.costDetails");
				// nestedPackingUnits appears both as a child of the root and, one level further,
				// as a child of itself: packingUnits.nestedPackingUnits.nestedPackingUnits. The
				// string stops there and names nothing under that inner level. It holds thirteen
				// items, and the root's notes entry comes last, after the nested notes entry, so
				// items of one level are not always grouped together.
				this.s.i("packingUnits","packingUnits, packingUnits.attachments , packingUnits.contents, packingUnits.contents.serials , packingUnits.packingUnitDFFs , packingUnits.nestedPackingUnits, packingUnits.nestedPackingUnits.attachments , packingUnits.nestedPackingUnits.contents , packingUnits.nestedPackingUnits.contents.serials , packingUnits.nestedPackingUnits.packingUnitDFFs , packingUnits.nestedPackingUnits.nestedPackingUnits, packingUnits.nestedPackingUnits.notes  ,packingUnits.notes");
				this.s.i("periodicAverageCostAdjustments","periodicAverageCostAdjustments, periodicAverageCostAdjustments.Attachments , periodicAverageCostAdjustments.costAdjustmentDetails ");
				this.s.i("periodicAverageItemCosts","periodicAverageItemCosts");
				this.s.i("physicalInventories","physicalInventories , physicalInventories.physicalInventoryDFFs , physicalInventories.physicalInventorySubinventories ");
				this.s.i("physicalInventoryAdjustments","physicalInventoryAdjustments, physicalInventoryAdjustments.inventoryAttributesDFF");
				this.s.i("physicalInventoryTags","physicalInventoryTags, physicalInventoryTags.physicalInventoryTagDFFs , physicalInventoryTags.inventoryAttributesDFF ");
				this.s.i("pickWaves","pickWaves, pickWaves.DFF ");
				this.s.i("purchaseOrderSchedulesForLandedCosts","purchaseOrderSchedulesForLandedCosts, purchaseOrderSchedulesForLandedCosts.shipmentDetails , purchaseOrderSchedulesForLandedCosts.tradeOperationDetails");
				this.s.i("recallDispositionDetails","recallDispositionDetails");
				this.s.i("recallItemValidationOrganizations","recallItemValidationOrganizations");
				this.s.i("recallNoticeDocumentNumberSequences","recallNoticeDocumentNumberSequences");
				this.s.i("recallNotices","recallNotices, recallNotices.recallContacts , recallNotices.recallLines , recallNotices.recallLines.attachments , recallNotices.recallLines.recallLotNumbers , recallNotices.recallLines.recallLotNumbers.recallLotSerialNumbers , recallNotices.recallLines.recallSerialNumbers, recallNotices.recallBusinessUnits");
				this.s.i("recallParameters","recallParameters");
				this.s.i("recallProductTraceabilityGroupings","recallProductTraceabilityGroupings");
				this.s.i("recallRegulatoryAuthorities","recallRegulatoryAuthorities");
				this.s.i("recallSubinventories","recallSubinventories");
				this.s.i("recallTaskHistory","recallTaskHistory,recallTaskHistory.attachments");
				this.s.i("recallTasks","recallTasks");
				this.s.i("recallTraceStatusDetails","recallTraceStatusDetails");
				this.s.i("receiptAdviceLines","receiptAdviceLines, receiptAdviceLines.lots,  receiptAdviceLines.lots.lotAttributeDFF ,  receiptAdviceLines.lots.lotStandardDFF ,  receiptAdviceLines.lots.lotSerials ,receiptAdviceLines.lots.lotSerials.serialAttributeDFF , receiptAdviceLines.lots.lotSerials.serialStandardDFF , receiptAdviceLines.manufacturerParts , receiptAdviceLines.reservations , receiptAdviceLines.serials, receiptAdviceLines.serials.serialAttributeDFF ,receiptAdviceLines.serials.serialStandardDFF  ");
				this.s.i("receiptCosts","receiptCosts, receiptCosts.ReceiptCostDetails");
				// Twenty-one items, most of them under lines.
				// lines.lotSerialItemLots.lotSerialItemSerials is the deepest lot path named here.
				// The children of that serial level, serialAttributesDFF and serialNumbersDFF, are
				// not in this string. DY lists them under the key
				// receivingreceiptrequestslineslotserialitemlotslotserialitemserials, written
				// relative to the root as
				// lines.lotSerialItemLots.lotSerialItemSerials.serialAttributesDFF and its
				// sibling. receivingReceiptTransactionRequests, further down, names the same kinds
				// of serial children in its own string, because its lots sit one segment closer to
				// the root.
				this.s.i("receivingReceiptRequests","receivingReceiptRequests, receivingReceiptRequests.attachments , receivingReceiptRequests.DFF , receivingReceiptRequests.lines, receivingReceiptRequests.lines.ASNLineAttachments , receivingReceiptRequests.lines.transactionAttachments , receivingReceiptRequests.lines.ASNLineDFF , receivingReceiptRequests.lines.inventoryStripingDFF ,receivingReceiptRequests.lines.transactionDFF , receivingReceiptRequests.lines.lotSerialItemLots , receivingReceiptRequests.lines.lotSerialItemLots.lotAttributesDFF , receivingReceiptRequests.lines.lotSerialItemLots.lotNumbersDFF , receivingReceiptRequests.lines.lotSerialItemLots.lotSerialItemSerials, receivingReceiptRequests.lines.lotItemLots, receivingReceiptRequests.lines.lotItemLots.lotAttributesDFF , receivingReceiptRequests.lines.lotItemLots.lotNumbersDFF , receivingReceiptRequests.lines.ASNPackingUnits, receivingReceiptRequests.lines.processingErrors, receivingReceiptRequests.lines.serialItemSerials, receivingReceiptRequests.lines.serialItemSerials.serialAttributesDFF , receivingReceiptRequests.lines.serialItemSerials.serialNumbersDFF ");
				this.s.i("receivingTransactionsHistory","receivingTransactionsHistory, receivingTransactionsHistory.inventoryStripingDFF , receivingTransactionsHistory.transactionDFFs , receivingTransactionsHistory.lots, receivingTransactionsHistory.lots.lotAttributeDFFs , receivingTransactionsHistory.lots.lotStandardDFFs , receivingTransactionsHistory.lots.lotSerials, receivingTransactionsHistory.lots.lotSerials.lotSerialAttributeDFFs , receivingTransactionsHistory.lots.lotSerials.lotSerialStandardDFFs  , receivingTransactionsHistory.serials, receivingTransactionsHistory.serials.serialAttributeDFFs , receivingTransactionsHistory.serials.serialStandardDFFs ");
				this.s.i("inventoryReplenishRequests","inventoryReplenishRequests, inventoryReplenishRequests.replenishRequestLines, inventoryReplenishRequests.replenishRequestLines.replenishRequestLineDFFs");
				// Here lotSerialItemLots hangs directly off the root. Its serial descriptive
				// children therefore fit in four segments, for example
				// receivingReceiptTransactionRequests.lotSerialItemLots.lotSerialItemSerials.serialAttributesDFF,
				// and need no DY entry.
				this.s.i("receivingReceiptTransactionRequests","receivingReceiptTransactionRequests, receivingReceiptTransactionRequests.attachments , receivingReceiptTransactionRequests.inventoryStripingDFF , receivingReceiptTransactionRequests.DFF , receivingReceiptTransactionRequests.lotSerialItemLots , receivingReceiptTransactionRequests.lotSerialItemLots.lotAttributesDFF, receivingReceiptTransactionRequests.lotSerialItemLots.lotNumbersDFF, receivingReceiptTransactionRequests.lotSerialItemLots.lotSerialItemSerials, receivingReceiptTransactionRequests.lotSerialItemLots.lotSerialItemSerials.serialAttributesDFF, receivingReceiptTransactionRequests.lotSerialItemLots.lotSerialItemSerials.serialNumbersDFF, receivingReceiptTransactionRequests.lotItemLots , receivingReceiptTransactionRequests.lotItemLots.lotAttributesDFF ,receivingReceiptTransactionRequests.lotItemLots.lotNumbersDFF , receivingReceiptTransactionRequests.processingErrors , receivingReceiptTransactionRequests.serialItemSerials , receivingReceiptTransactionRequests.serialItemSerials.serialAttributesDFF,receivingReceiptTransactionRequests.serialItemSerials.serialNumbersDFF ");
				this.s.i("shipmentLineTransactionRequests","shipmentLineTransactionRequests, shipmentLineTransactionRequests.errors , shipmentLineTransactionRequests.shipmentLines,  shipmentLineTransactionRequests.shipmentLines.attachments,  shipmentLineTransactionRequests.shipmentLines.errors,  shipmentLineTransactionRequests.shipmentLines.DFF ,  shipmentLineTransactionRequests.shipmentLines.holds ,  shipmentLineTransactionRequests.shipmentLines.notes  ");
				this.s.i("shipmentLines","shipmentLines, shipmentLines.attachments , shipmentLines.costs, shipmentLines.costs.DFF , shipmentLines.lotAttributeDFF , shipmentLines.lotStandardDFF , shipmentLines.lineDFF , shipmentLines.notes , shipmentLines.reservations , shipmentLines.serials, shipmentLines.serials.attributeDFF , shipmentLines.serials.standardDFF , shipmentLines.serials.serialNumbers, shipmentLines.serials.serialNumbers.attributeDFF , shipmentLines.serials.serialNumbers.standardDFF   ");
				// Holds one of the longest trees in this block: shipments, outerPackingUnits,
				// innerPackingUnits, packedLines and unpackedLines each carry their own lists.
				// Paths here reach four segments, such as
				// shipmentTransactionRequests.shipments.outerPackingUnits.packedLines. The next
				// level below packedLines, innerPackingUnits and outerPackingUnits.costs, and
				// below unpackedLines' costs, lots and serials, comes from DY under keys that
				// begin shipmenttransactionrequestsshipments. This string has no trailing space.
				this.s.i("shipmentTransactionRequests","shipmentTransactionRequests, shipmentTransactionRequests.errors, shipmentTransactionRequests.shipments,  shipmentTransactionRequests.shipments.attachments ,  shipmentTransactionRequests.shipments.costs , shipmentTransactionRequests.shipments.costs.errors , shipmentTransactionRequests.shipments.costs.DFF  ,  shipmentTransactionRequests.shipments.errors ,  shipmentTransactionRequests.shipments.shipmentDFF ,  shipmentTransactionRequests.shipments.globalDFF ,  shipmentTransactionRequests.shipments.notes ,  shipmentTransactionRequests.shipments.outerPackingUnits , shipmentTransactionRequests.shipments.outerPackingUnits.attachments , shipmentTransactionRequests.shipments.outerPackingUnits.costs, shipmentTransactionRequests.shipments.outerPackingUnits.errors , shipmentTransactionRequests.shipments.outerPackingUnits.DFF , shipmentTransactionRequests.shipments.outerPackingUnits.innerPackingUnits , shipmentTransactionRequests.shipments.outerPackingUnits.notes , shipmentTransactionRequests.shipments.outerPackingUnits.packedLines, shipmentTransactionRequests.shipments.unpackedLines, shipmentTransactionRequests.shipments.unpackedLines.attachments , shipmentTransactionRequests.shipments.unpackedLines.costs, shipmentTransactionRequests.shipments.unpackedLines.errors, shipmentTransactionRequests.shipments.unpackedLines.DFF, shipmentTransactionRequests.shipments.unpackedLines.lots, shipmentTransactionRequests.shipments.unpackedLines.notes, shipmentTransactionRequests.shipments.unpackedLines.serials");
				// shipments has two parallel subtrees, outerPackingUnits.shipmentLines and
				// unpackedShipmentLines, with similar child names. Only the unpacked side lists
				// shipmentLineSerials.attributeDFF, standardDFF and serialNumbers, plus
				// shipmentLineCosts.shippingCostsDFF. For the packed side, DY adds the children of
				// shipmentLineSerials and shipmentLineCosts under keys starting
				// shipmentsouterpackingunitsshipmentlines. DY also lists the two descriptive
				// children of unpackedShipmentLines.shipmentLineSerials.serialNumbers.
				this.s.i("shipments","shipments, shipments.attachments , shipments.shipmentsDFF , shipments.globalDFF , shipments.outerPackingUnits, shipments.outerPackingUnits.attachments , shipments.outerPackingUnits.packingUnitsDFF , shipments.outerPackingUnits.innerPackingUnits , shipments.outerPackingUnits.packingUnitPackingInstructions , shipments.outerPackingUnits.packingUnitCosts , shipments.outerPackingUnits.shipmentLines, shipments.outerPackingUnits.shipmentLines.attachments ,shipments.outerPackingUnits.shipmentLines.lotAttributeDFF , shipments.outerPackingUnits.shipmentLines.lotStandardDFF , shipments.outerPackingUnits.shipmentLines.shipmentLinesDFF , shipments.outerPackingUnits.shipmentLines.linePackingInstructions , shipments.outerPackingUnits.shipmentLines.proratedCosts , shipments.outerPackingUnits.shipmentLines.shipmentLineSerials, shipments.outerPackingUnits.shipmentLines.shipmentLineCosts , shipments.outerPackingUnits.shipmentLines.lineShippingInstructions , shipments.outerPackingUnits.packingUnitShippingInstructions , shipments.shipmentRoutingInstructions , shipments.shipmentShippingMarks , shipments.shippingCosts, shipments.shippingCosts.shippingCostsDFF  , shipments.unpackedShipmentLines, shipments.unpackedShipmentLines.attachments , shipments.unpackedShipmentLines.lotAttributeDFF , shipments.unpackedShipmentLines.lotStandardDFF , shipments.unpackedShipmentLines.shipmentLinesDFF , shipments.unpackedShipmentLines.linePackingInstructions , shipments.unpackedShipmentLines.proratedCosts , shipments.unpackedShipmentLines.shipmentLineSerials, shipments.unpackedShipmentLines.shipmentLineSerials.attributeDFF , shipments.unpackedShipmentLines.shipmentLineSerials.standardDFF , shipments.unpackedShipmentLines.shipmentLineSerials.serialNumbers, shipments.unpackedShipmentLines.shipmentLineCosts, shipments.unpackedShipmentLines.shipmentLineCosts.shippingCostsDFF  , shipments.unpackedShipmentLines.lineShippingInstructions    ");
				this.s.i("shippingCosts","shippingCosts, shippingCosts.DFF ");
				this.s.i("shippingExceptions","shippingExceptions, shippingExceptions.DFF ");
				this.s.i("standardOverheadRates","standardOverheadRates, standardOverheadRates.standardOverheadRateDetails");
				this.s.i("subinventories","subinventories, subinventories.subinventoriesDFF , subinventories.itemSubinventories , subinventories.itemSubinventories.itemSubinventoriesDFF ");
				this.s.i("supplierReturns","supplierReturns, supplierReturns.lines, supplierReturns.lines.inventoryAttributesDFF , supplierReturns.lines.DFF , supplierReturns.lines.manufacturerParts , supplierReturns.lines.serials  ");
				// Repeats one pattern for four supply kinds under supplyOrderLines: atpSupply,
				// buySupply, makeSupply and transferSupply. atpSupply lists only errorMessages.
				// The other three list distributionDetails, errorMessages and supplyDocuments, and
				// transferSupply adds transferSupplyDtlDFF. In this string, projectDFF below
				// distributionDetails appears only under supplyRequestLines. DY supplies
				// distributionDetails.projectDFF for buySupply, makeSupply and transferSupply.
				this.s.i("supplyRequests","supplyRequests, supplyRequests.supplyOrderLines , supplyRequests.supplyOrderLines.atpSupply, supplyRequests.supplyOrderLines.atpSupply.errorMessages , supplyRequests.supplyOrderLines.buySupply, supplyRequests.supplyOrderLines.buySupply.distributionDetails, supplyRequests.supplyOrderLines.buySupply.errorMessages , supplyRequests.supplyOrderLines.buySupply.supplyDocuments , supplyRequests.supplyOrderLines.makeSupply,  supplyRequests.supplyOrderLines.makeSupply.distributionDetails, supplyRequests.supplyOrderLines.makeSupply.errorMessages, supplyRequests.supplyOrderLines.makeSupply.supplyDocuments  , supplyRequests.supplyOrderLines.transferSupply, supplyRequests.supplyOrderLines.transferSupply.distributionDetails, supplyRequests.supplyOrderLines.transferSupply.errorMessages , supplyRequests.supplyOrderLines.transferSupply.supplyDocuments , supplyRequests.supplyOrderLines.transferSupply.transferSupplyDtlDFF  , supplyRequests.supplyRequestLines, supplyRequests.supplyRequestLines.distributionDetails, supplyRequests.supplyRequestLines.distributionDetails.projectDFF , supplyRequests.supplyRequestLines.errorMessages , supplyRequests.supplyRequestLines.transferCostRequestDetails , supplyRequests.supplyRequestLines.supplyRequestLinesXferDFF ");
				this.s.i("tradeOperations","tradeOperations, tradeOperations.charges , tradeOperations.charges.chargeInvoiceAssociations , tradeOperations.charges.chargePurchaseOrderSchedules , tradeOperations.charges.chargeReferences , tradeOperations.charges.chargeRelatedLines , tradeOperations.defaultPOSchedules ");
				this.s.i("unitOfMeasureUsages","unitOfMeasureUsages");
				// From here to the end of the inventory block, most calls name a resource with no
				// children, and several names end in LOV. The calls are not sorted by name, so
				// finding an entry means searching for it.
				this.s.i("activeLocators","activeLocators");
				this.s.i("activeSubinventories","activeSubinventories");
				this.s.i("asnLinesForReceiving","asnLinesForReceiving");
				this.s.i("asnsForReceiving","asnsForReceiving");
				this.s.i("periodicAverageCostBooksLOV","periodicAverageCostBooksLOV");
				this.s.i("costElementsLOV","costElementsLOV");
				this.s.i("periodicAverageCostOrganizationsLOV","periodicAverageCostOrganizationsLOV");
				this.s.i("periodicAveragePeriodsLOV","periodicAveragePeriodsLOV");
				this.s.i("inTransitReceiptLots","inTransitReceiptLots");
				this.s.i("inTransitReceiptSerials","inTransitReceiptSerials");
				this.s.i("inTransitShipmentLines","inTransitShipmentLines");
				this.s.i("inTransitShipments","inTransitShipments");
				this.s.i("inspectionStatuses","inspectionStatuses");
				this.s.i("inventoryAccountAliases","inventoryAccountAliases");
				this.s.i("inventoryOwningPartySites","inventoryOwningPartySites");
				this.s.i("inventoryTransactionAccounts","inventoryTransactionAccounts");
				this.s.i("inventoryTransactionReasons","inventoryTransactionReasons");
				this.s.i("inventoryTransactionTypes","inventoryTransactionTypes");
				this.s.i("issueLots","issueLots");
				// Written without spaces after commas, unlike most strings above. locatorItems
				// here and subinventoryItems further down both list GTINs, MPNs and
				// onhandQuantity; subinventoryItems also adds subinventoryItemsDFF.
				this.s.i("locatorItems","locatorItems,locatorItems.GTINs,locatorItems.MPNs,locatorItems.onhandQuantity");
				this.s.i("issueSerials","issueSerials");
				this.s.i("costingItemsLOV","costingItemsLOV");
				// Five parallel resources, linesToCorrect through linesToReturn, each with
				// manufacturerParts as its single child.
				this.s.i("linesToCorrect","linesToCorrect, linesToCorrect.manufacturerParts");
				this.s.i("linesToInspect","linesToInspect, linesToInspect.manufacturerParts");
				this.s.i("linesToPutAway","linesToPutAway, linesToPutAway.manufacturerParts");
				this.s.i("linesToReceive","linesToReceive, linesToReceive.manufacturerParts");
				this.s.i("linesToReturn","linesToReturn, linesToReturn.manufacturerParts");
				this.s.i("materialStatuses","materialStatuses");
				this.s.i("onhandQuantityDetails","onhandQuantityDetails, onhandQuantityDetails.ConsignedQuantityDetails , onhandQuantityDetails.InboundQuantityDetails ");
				this.s.i("openPickLines","openPickLines, openPickLines.inventoryAttributesDFFs , openPickLines.DFFs , openPickLines.projectCostDFFs , openPickLines.itemLots, openPickLines.itemLots.lotAttributeDFFs , openPickLines.itemLots.lotStandardDFFs , openPickLines.itemLots.itemLotSerials,  openPickLines.itemLots.itemLotSerials.lotSerialAttributeDFFs ,  openPickLines.itemLots.itemLotSerials.lotSerialStandardDFFs , openPickLines.itemSerials, openPickLines.itemSerials.serialAttributeDFFs , openPickLines.itemSerials.serialStandardDFFs   ");
				this.s.i("pickSlipDetails","pickSlipDetails, pickSlipDetails.pickLines, pickSlipDetails.pickLines.inventoryAttributesDFF ,pickSlipDetails.pickLines.dffs ,pickSlipDetails.pickLines.pjcDFFs ,pickSlipDetails.pickLines.itemLots, pickSlipDetails.pickLines.itemLots.lotAttributeDFFs , pickSlipDetails.pickLines.itemLots.lotStandardDFFs , pickSlipDetails.pickLines.itemLots.itemLotSerials, pickSlipDetails.pickLines.itemLots.itemLotSerials.lotSerialAttributeDFFs , pickSlipDetails.pickLines.itemLots.itemLotSerials.lotSerialStandardDFFs ,pickSlipDetails.pickLines.itemSerials, pickSlipDetails.pickLines.itemSerials.serialAttributeDFFs , pickSlipDetails.pickLines.itemSerials.serialStandardDFFs   ");
				this.s.i("purchaseOrderLinesForReceiving","purchaseOrderLinesForReceiving");
				this.s.i("purchaseOrderReceiptSerials","purchaseOrderReceiptSerials");
				this.s.i("purchaseOrderSchedulesForReceiving","purchaseOrderSchedulesForReceiving");
				this.s.i("purchaseOrdersForReceiving","purchaseOrdersForReceiving");
				this.s.i("recallManufacturerParts","recallManufacturerParts");
				this.s.i("recallManufacturers","recallManufacturers");
				this.s.i("receiptLots","receiptLots");
				this.s.i("receivingCountriesOfOrigin","receivingCountriesOfOrigin");
				this.s.i("receivingParameters","receivingParameters");
				this.s.i("returnLots","returnLots");
				this.s.i("returnSerials","returnSerials");
				this.s.i("returnSerialsForLots","returnSerialsForLots");
				this.s.i("rmaLinesForReceiving","rmaLinesForReceiving");
				this.s.i("rmaReceiptSerials","rmaReceiptSerials");
				this.s.i("rmaRestrictedLots","rmaRestrictedLots");
				this.s.i("rmaRestrictedSerials","rmaRestrictedSerials");
				this.s.i("rmasForReceiving","rmasForReceiving");
				this.s.i("transferOrderLinesForReceiving","transferOrderLinesForReceiving");
				this.s.i("transferOrdersForReceiving","transferOrdersForReceiving");
				this.s.i("valuationUnitsLOV","valuationUnitsLOV");
				this.s.i("costRollupGroups","costRollupGroups,costRollupGroups.costRollupGroupDetails");
				this.s.i("transferChargeRules","transferChargeRules,transferChargeRules.ruleDetails");
				this.s.i("inventoryAttributeExceptions","inventoryAttributeExceptions");
				this.s.i("recallItemHolds","recallItemHolds");
				this.s.i("locatorCombinationsLOV","locatorCombinationsLOV");
				this.s.i("locatorStructureInstances","locatorStructureInstances");
				this.s.i("overheadExpensePoolsLOV","overheadExpensePoolsLOV");
				this.s.i("receivingReceiptExpectedShipmentLines","receivingReceiptExpectedShipmentLines");
				this.s.i("receivingReceiptPutAwayLines","receivingReceiptPutAwayLines");
				this.s.i("transferChargeRuleSets","transferChargeRuleSets");
				this.s.i("costInventoryOrgsLOV","costInventoryOrgsLOV");
				this.s.i("subinventoryItems","subinventoryItems,subinventoryItems.subinventoryItemsDFF,subinventoryItems.GTINs,subinventoryItems.MPNs,subinventoryItems.onhandQuantity");
				this.s.i("subinventoryGroups","subinventoryGroups");
				this.s.i("costScenarios","costScenarios,costScenarios.WorkDefinitionCriteriaDetails");
				this.s.i("invoicesForLandedCostChargeRequests","invoicesForLandedCostChargeRequests,invoicesForLandedCostChargeRequests.landedCostChargeReferencesForInvoiceLinesV2");
				this.s.i("interfacedPickTransactions","interfacedPickTransactions,interfacedPickTransactions.DFF,interfacedPickTransactions.lots,interfacedPickTransactions.lots.lotSerials,interfacedPickTransactions.serials,interfacedPickTransactions.trackingAttributesDFF");
				this.s.i("itemTransactionDefaults","itemTransactionDefaults");
				// Last call of the inventory block. Control then skips every else branch and
				// continues with the common calls after the chain.
				this.s.i("availableSupplySources","availableSupplySources");
			}
			else {
				// Evaluated only when OG.YB returned false for "InventoryManagement". The same
				// variable is overwritten, so its earlier value plays no part in the test that
				// follows.
				isOtherSchema = false == OG.YB(schemaName, "Maintenance");
				if( false == isOtherSchema ) {
					// Opens the Maintenance block of thirty-eight calls. After it, control again
					// jumps past all remaining else levels to the common calls.
					this.s.i("assetConditionEventCodes","assetConditionEventCodes");
					this.s.i("assetDiagnosticSymptoms","assetDiagnosticSymptoms");
					this.s.i("assetWarrantyClaims","assetWarrantyClaims");
					this.s.i("assetHierarchiesLOV","assetHierarchiesLOV");
					// assetFailureEvents and assetFailureEventInstances both expose rootCauses. In
					// the first it sits one level deeper, as failureInstances.rootCauses, because
					// the instances are a child collection there rather than the root.
					this.s.i("assetFailureEvents","assetFailureEvents, assetFailureEvents.failureInstances, assetFailureEvents.failureInstances.rootCauses  ");
					this.s.i("assetFailureSets","assetFailureSets, assetFailureSets.failureAssociations , assetFailureSets.failureChains ");
					this.s.i("assetGroupRules","assetGroupRules, assetGroupRules.groupingAttributes , assetGroupRules.usages ");
					this.s.i("assetGroups","assetGroups, assetGroups.validationRule , assetGroups.assignments , assetGroups.groupingAttributeValues ");
					this.s.i("assetLogicalHierarchies","assetLogicalHierarchies");
					this.s.i("assetLogicalHierarchyRelationships","assetLogicalHierarchyRelationships");
					this.s.i("assetFailureEventInstances","assetFailureEventInstances, assetFailureEventInstances.rootCauses");
					this.s.i("genealogyObjects","genealogyObjects, genealogyObjects.genealogyTransactions");
					this.s.i("genealogyRelationships","genealogyRelationships");
					this.s.i("installedBaseAssets","installedBaseAssets, installedBaseAssets.charges , installedBaseAssets.fixedAssetAssociations , installedBaseAssets.assetDFF , installedBaseAssets.meters ,installedBaseAssets.notes , installedBaseAssets.partsListComponents , installedBaseAssets.relationships  ");
					this.s.i("maintenancePrograms","maintenancePrograms, maintenancePrograms.calendarPatterns , maintenancePrograms.workRequirements, maintenancePrograms.workRequirements.conditionEvents , maintenancePrograms.workRequirements.meters , maintenancePrograms.workRequirements.workDefinitions  ");
					this.s.i("maintenanceRecommendations","maintenanceRecommendations");
					// Descends to
					// WorkOrderOperation.WorkOrderOperationResource.WorkOrderOperationResourceInstance.
					// The DFF child of that instance, WorkOrderOperationResourceInstanceDFF, is
					// listed by DY instead. The Manufacturing workOrders tree names a similar
					// instance DFF WOOperationResourceInstanceDFF, so the paths of the two schemas
					// are not interchangeable.
					this.s.i("maintenanceWorkOrders","maintenanceWorkOrders, maintenanceWorkOrders.documentReference , maintenanceWorkOrders.ProjectDetailsDFF , maintenanceWorkOrders.WorkOrderDFF , maintenanceWorkOrders.WorkOrderOperation , maintenanceWorkOrders.WorkOrderOperation.WorkOrderOperationDFF , maintenanceWorkOrders.WorkOrderOperation.WorkOrderOperationMaterial, maintenanceWorkOrders.WorkOrderOperation.WorkOrderOperationMaterial.WorkOrderOperationMaterialDFF  , maintenanceWorkOrders.WorkOrderOperation.WorkOrderOperationResource, maintenanceWorkOrders.WorkOrderOperation.WorkOrderOperationResource.WorkOrderOperationResourceDFF , maintenanceWorkOrders.WorkOrderOperation.WorkOrderOperationResource.WorkOrderOperationResourceInstance ");
					this.s.i("meterReadings","meterReadings");
					this.s.i("meterTemplates","meterTemplates, meterTemplates.MeterApplicability ");
					this.s.i("assetWarrantyContracts","assetWarrantyContracts,assetWarrantyContracts.contractMeters");
					this.s.i("assetWarrantyEntitlements","assetWarrantyEntitlements");
					this.s.i("assetWarrantyStandardRepairTimes","assetWarrantyStandardRepairTimes");
					this.s.i("assetWarrantyCoverages","assetWarrantyCoverages,assetWarrantyCoverages.coverageMeters,assetWarrantyCoverages.coverageApplicabilities,assetWarrantyCoverages.coverageTransactionCodes");
					this.s.i("maintenanceForecasts","maintenanceForecasts,maintenanceForecasts.forecastLines");
					this.s.i("manualPriceAdjustments","manualPriceAdjustments");
					this.s.i("returnRoutingRules","returnRoutingRules");
					this.s.i("assetQualificationProfiles","assetQualificationProfiles,assetQualificationProfiles.qualificationRequirements");
					this.s.i("assetQualificationRequirements","assetQualificationRequirements,assetQualificationRequirements.inspectionPlans");
					this.s.i("serviceActivitiesLOV","serviceActivitiesLOV");
					this.s.i("partsShippingMethodsLOV","partsShippingMethodsLOV");
					this.s.i("debriefs","debriefs, debriefs.lines, debriefs.lines.linesDFF  , debriefs.debriefsDFF , debriefs.projectDetailsDFF ");
					this.s.i("partRequirementLines","partRequirementLines, partRequirementLines.partRequirementLinesDFF , partRequirementLines.lineDetails , partRequirementLines.serviceCharges ");
					this.s.i("servicePartReturns","servicePartReturns");
					this.s.i("stockingLocations","stockingLocations, stockingLocations.siteDedicatedLocations ");
					this.s.i("technicianSubinventories","technicianSubinventories");
					this.s.i("trunkStocks","trunkStocks");
					this.s.i("partItemsLOV","partItemsLOV");
					this.s.i("assetWarrantyProviderRates","assetWarrantyProviderRates");
				}
				else {
					// Reached only after OG.YB returned false for both earlier literals. For a
					// name that matches none of the seven literals, control descends through all
					// six else levels before reaching the throw.
					isOtherSchema = false == OG.YB(schemaName, "Manufacturing");
					if( false == isOtherSchema ) {
						// Has the widest string in the Manufacturing block. WorkOrderMaterial,
						// WorkOrderOperation and WorkOrderResource each carry attachment,
						// exception-count and DFF children, and WorkOrderOperation repeats the
						// material and resource subtrees beneath itself. Only the root-level
						// WorkOrderResource lists
						// WorkOrderOperationResourceInstance.WOOperationResourceInstanceDFF. For
						// the copy under WorkOrderOperation.WorkOrderOperationResource, that DFF
						// comes from DY.
						this.s.i("workOrders","workOrders, workOrders.WorkOrderActiveOperation , workOrders.WorkOrderAttachment ,workOrders.ProjectDetailsDFF ,workOrders.WorkOrderDFF ,workOrders.WorkOrderStatusHistory ,workOrders.WorkOrderAssemblyComponent, workOrders.WorkOrderAssemblyComponent.WorkOrderAssemblyComponentLot , workOrders.WorkOrderAssemblyComponent.WorkOrderAssemblyComponentSerial  ,workOrders.WorkOrderExceptionCount ,workOrders.WorkOrderLotNumber ,workOrders.WorkOrderMaterial, workOrders.WorkOrderMaterial.WorkOrderOperationMaterialAttachment , workOrders.WorkOrderMaterial.WorkOrderMaterialExceptionCount ,workOrders.WorkOrderMaterial.WorkOrderOperationSubstituteMaterial, workOrders.WorkOrderMaterial.WorkOrderOperationMaterialDFF  ,workOrders.WorkOrderOperation, workOrders.WorkOrderOperation.WorkOrderOperationAttachment , workOrders.WorkOrderOperation.WorkOrderOperationExceptionCount , workOrders.WorkOrderOperation.WorkOrderOperationDFF , workOrders.WorkOrderOperation.WorkOrderOperationMaterial,  workOrders.WorkOrderOperation.WorkOrderOperationMaterial.WorkOrderOperationMaterialAttachment ,  workOrders.WorkOrderOperation.WorkOrderOperationMaterial.WorkOrderMaterialExceptionCount ,  workOrders.WorkOrderOperation.WorkOrderOperationMaterial.WorkOrderOperationMaterialDFF  , workOrders.WorkOrderOperation.WorkOrderOperationResource, workOrders.WorkOrderOperation.WorkOrderOperationResource.WorkOrderOperationResourceAttachment , workOrders.WorkOrderOperation.WorkOrderOperationResource.WorkOrderResourceExceptionCount , workOrders.WorkOrderOperation.WorkOrderOperationResource.WorkOrderOperationResourceDFF , workOrders.WorkOrderOperation.WorkOrderOperationResource.WorkOrderOperationResourceInstance, workOrders.WorkOrderOperation.WorkOrderOperationSerialNumber ,workOrders.WorkOrderReservation ,workOrders.WorkOrderResource, workOrders.WorkOrderResource.WorkOrderOperationResourceAttachment , workOrders.WorkOrderResource.WorkOrderResourceExceptionCount , workOrders.WorkOrderResource.WorkOrderOperationResourceDFF , workOrders.WorkOrderResource.WorkOrderOperationResourceInstance,  workOrders.WorkOrderResource.WorkOrderOperationResourceInstance.WOOperationResourceInstanceDFF  ,workOrders.WorkOrderSerialNumber ,workOrders.WorkOrderStatus");
						this.s.i("electronicSignaturePreferences","electronicSignaturePreferences, electronicSignaturePreferences.electronicSignatureTransactionTypes ");
						// Nests Sample, then SampleDisposition, then SampleResult, four segments
						// with the root. Attachments and ResultEvaluation below SampleResult are
						// not here; DY lists them under its inspectionevents key.
						this.s.i("inspectionEvents","inspectionEvents, inspectionEvents.EventDisposition , inspectionEvents.Attachments , inspectionEvents.Sample,  inspectionEvents.Sample.SampleDisposition , inspectionEvents.Sample.SampleDisposition.SampleResult");
						this.s.i("inspectionFlagCommonParams","inspectionFlagCommonParams");
						this.s.i("inspectionPlans","inspectionPlans, inspectionPlans.attachments , inspectionPlans.criteria , inspectionPlans.specifications, inspectionPlans.specifications.attachments  ");
						this.s.i("productionExceptions","productionExceptions, productionExceptions.ImpactedOperation");
						this.s.i("productionResources","productionResources, productionResources.EquipmentInstance, productionResources.EquipmentInstance.EquipmentInstanceDFF , productionResources.ResourceDFF , productionResources.LaborInstance ,  productionResources.LaborInstance.LaborInstanceDFF ");
						this.s.i("standardOperations","standardOperations, standardOperations.StandardOperationAttachment , standardOperations.StandardOperationDFF , standardOperations.StandardOperationResource , standardOperations.StandardOperationResource.StandardOperationAlternateResource , standardOperations.StandardOperationResource.StandardOperationResourceAttachment , standardOperations.StandardOperationResource.StandardOperationResourceDFF ");
						this.s.i("workAreas","workAreas, workAreas.WorkAreaDFF ");
						this.s.i("workCenters","workCenters, workCenters.WorkCenterDFF , workCenters.WorkCenterResource, workCenters.WorkCenterResource.WorkCenterResourceShift , workCenters.WorkCenterSubinventory ");
						this.s.i("workDefinitionNames","workDefinitionNames, workDefinitionNames.translations ");
						// Lists the material, output and resource subtrees twice, once at the root
						// and once under WorkDefinitionOperation, with the same child names in
						// both places. translations appears only under WorkDefinitionOperation,
						// and each level has its own attachment and DFF children.
						this.s.i("workDefinitions","workDefinitions, workDefinitions.WorkDefinitionAttachment , workDefinitions.WorkDefinitionMaterial,  workDefinitions.WorkDefinitionMaterial.WorkDefinitionOperationMaterialAttachment ,  workDefinitions.WorkDefinitionMaterial.WorkDefinitionOperationMaterialDFF ,  workDefinitions.WorkDefinitionMaterial.WorkDefinitionOperationSubstituteMaterial , workDefinitions.WorkDefinitionOperation , workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationAttachment , workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationDFF ,workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationMaterial, workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationMaterial.WorkDefinitionOperationMaterialAttachment , workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationMaterial.WorkDefinitionOperationMaterialDFF , workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationMaterial.WorkDefinitionOperationSubstituteMaterial ,workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationOutput , workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationOutput.WorkDefinitionOperationOutputAttachment , workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationOutput.WorkDefinitionOperationOutputDFF ,workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationResource, workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationResource.WorkDefinitionOperationAlternateResource , workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationResource.WorkDefinitionOperationResourceAttachment , workDefinitions.WorkDefinitionOperation.WorkDefinitionOperationResource.WorkDefinitionOperationResourceDFF  ,workDefinitions.WorkDefinitionOperation.translations , workDefinitions.WorkDefinitionOutput, workDefinitions.WorkDefinitionOutput.WorkDefinitionOperationOutputAttachment , workDefinitions.WorkDefinitionOutput.WorkDefinitionOperationOutputDFF  , workDefinitions.WorkDefinitionResource , workDefinitions.WorkDefinitionResource.WorkDefinitionOperationAlternateResource , workDefinitions.WorkDefinitionResource.WorkDefinitionOperationResourceAttachment , workDefinitions.WorkDefinitionResource.WorkDefinitionOperationResourceDFF ");
						this.s.i("dispatchListWorkOrderOperations","dispatchListWorkOrderOperations, dispatchListWorkOrderOperations.WorkOrderOperationProductSerial ");
						this.s.i("workOrdersMetrics","workOrdersMetrics");
						this.s.i("operationStartStops","operationStartStops");
						this.s.i("workOrderStatuses","workOrderStatuses");
						this.s.i("assetSystemOptions","assetSystemOptions");
						this.s.i("inspectionCharacteristicGroups","inspectionCharacteristicGroups");
						this.s.i("inspectionActions","inspectionActions,inspectionActions.inspectionEventActions");
						this.s.i("inspectionCharacteristicItemAttributesLOV","inspectionCharacteristicItemAttributesLOV");
						this.s.i("itemCharacteristicSpecificationValues","itemCharacteristicSpecificationValues");
						this.s.i("simulatedInspectionActions","simulatedInspectionActions");
						this.s.i("inspectionCharacteristics","inspectionCharacteristics,inspectionCharacteristics.inspectionCharacteristicAttachments,inspectionCharacteristics.inspectionCharacteristicGroupAssociations,inspectionCharacteristics.inspectionCharacteristicValues");
						// Written without spaces after commas. Its deepest item,
						// ProcessWorkOrderResource.ResourceInstance.ResourceInstanceDFF, is four
						// segments long with the root. Child names here drop the ProcessWorkOrder
						// prefix below the first level, for example MaterialDFF and
						// OutputAttachment.
						this.s.i("processWorkOrders","processWorkOrders,processWorkOrders.ProcessWorkOrderDFF,processWorkOrders.ProjectDetailsDFF,processWorkOrders.Operation,processWorkOrders.ProcessWorkOrderStatusHistory,processWorkOrders.ProcessWorkOrderAttachment,processWorkOrders.ProcessWorkOrderMaterial,processWorkOrders.ProcessWorkOrderMaterial.MaterialExceptionCount,processWorkOrders.ProcessWorkOrderMaterial.MaterialDFF,processWorkOrders.ProcessWorkOrderMaterial.MaterialAttachment,processWorkOrders.ProcessWorkOrderMaterial.SubstituteMaterial,processWorkOrders.ProcessWorkOrderOutput,processWorkOrders.ProcessWorkOrderOutput.OutputDFF,processWorkOrders.ProcessWorkOrderOutput.OutputAttachment,processWorkOrders.ProcessWorkOrderReservation,processWorkOrders.ProcessWorkOrderResource,processWorkOrders.ProcessWorkOrderResource.ResourceExceptionCount,processWorkOrders.ProcessWorkOrderResource.ResourceDFF,processWorkOrders.ProcessWorkOrderResource.ResourceAttachment,processWorkOrders.ProcessWorkOrderResource.ResourceInstance,processWorkOrders.ProcessWorkOrderResource.ResourceInstance.ResourceInstanceDFF");
						// Mirrors two transaction kinds, materialTransactions and
						// operationTransactions. Each has errorMessages at most levels and lists
						// transactionSerials both under transactionLots and directly.
						// errorMessages for the serials nested under lots is not in this string;
						// DY lists it, with one key per transaction kind.
						this.s.i("productionReports","productionReports, productionReports.errorMessages , productionReports.materialTransactions, productionReports.materialTransactions.errorMessages , productionReports.materialTransactions.transactionLots, productionReports.materialTransactions.transactionLots.errorMessages , productionReports.materialTransactions.transactionLots.transactionSerials, productionReports.materialTransactions.transactionSerials, productionReports.materialTransactions.transactionSerials.errorMessages  , productionReports.operationTransactions , productionReports.operationTransactions.errorMessages , productionReports.operationTransactions.transactionLots, productionReports.operationTransactions.transactionLots.errorMessages , productionReports.operationTransactions.transactionLots.transactionSerials, productionReports.operationTransactions.transactionSerials, productionReports.operationTransactions.transactionSerials.errorMessages   ");
					}
					else {
						// Fourth literal in the chain. A name that matches it still costs three
						// failed OG.YB calls first, one for each earlier literal.
						isOtherSchema = false == OG.YB(schemaName, "OrderManagement");
						if( false == isOtherSchema ) {
							this.s.i("availableSupplies","availableSupplies, availableSupplies.SupplyAvailabilityDetails ");
							this.s.i("channelAdjustmentTypes","channelAdjustmentTypes, channelAdjustmentTypes.adjustmentReasons ");
							this.s.i("channelClaimReasons","channelClaimReasons");
							this.s.i("channelClaimSources","channelClaimSources, channelClaimSources.settlementMethods ");
							this.s.i("channelClaimTypes","channelClaimTypes");
							this.s.i("channelClaims","channelClaims, channelClaims.associatedAccruals, channelClaims.associatedAccruals.accrualDetails  , channelClaims.settlementDocuments , channelClaims.settlementLines, channelClaims.settlementLines.accrualDetails  ");
							this.s.i("channelCustomerClaims","channelCustomerClaims, channelCustomerClaims.DFF , channelCustomerClaims.receiptDFF , channelCustomerClaims.settlementLines , channelCustomerClaims.settlementMethods, channelCustomerClaims.settlementMethods.settlementDocuments  ");
							this.s.i("channelCustomerMassClaimActions","channelCustomerMassClaimActions, channelCustomerMassClaimActions.DFF , channelCustomerMassClaimActions.attachments , channelCustomerMassClaimActions.claims , channelCustomerMassClaimActions.currencyTotals, channelCustomerMassClaimActions.notes, channelCustomerMassClaimActions.settlementLines");
							this.s.i("channelManualAdjustments","channelManualAdjustments, channelManualAdjustments.channelTransactions ");
							this.s.i("channelProgramTypes","channelProgramTypes,channelProgramTypes.qualifiers");
							// volumeRules reaches three levels with products.exclusions, while
							// marketRules and productRules stop at one child each.
							// channelPrograms.DFF and channelPrograms.productRules.DFF share the
							// final segment name, so only the full path tells them apart.
							this.s.i("channelPrograms","channelPrograms,channelPrograms.alternateSupplierSites , channelPrograms.DFF , channelPrograms.marketRules,channelPrograms.marketRules.conditions , channelPrograms.productRules, channelPrograms.productRules.DFF  , channelPrograms.programRules , channelPrograms.volumeRules,  channelPrograms.volumeRules.products,  channelPrograms.volumeRules.products.exclusions ,  channelPrograms.volumeRules.tiers  ");
							this.s.i("channelSettings","channelSettings, channelSettings.Values");
							this.s.i("channelTransactions","channelTransactions");
							this.s.i("channelUserStatuses","channelUserStatuses");
							this.s.i("configurationInitializationParameters","configurationInitializationParameters");
							// modelNodes appears as a child of itself,
							// configurations.modelNodes.modelNodes, and the string names nothing
							// deeper. The same one-step self nesting occurs in
							// configuredItems.components.components just below.
							this.s.i("configurations","configurations, configurations.ConfigurationLineAttributes , configurations.ConfigurationLines , configurations.ConfigurationMessages , configurations.connectedItems , configurations.modelNodes , configurations.modelNodes.modelNodes ");
							this.s.i("configuredItems","configuredItems, configuredItems.components, configuredItems.components.components , configuredItems.components.substitutes , configuredItems.components.transactionalAttributes  , configuredItems.transactionalAttributes ");
							this.s.i("customerTradeProfiles","customerTradeProfiles, customerTradeProfiles.mappings");
							// discountLists.items carries three rule kinds, attributeRules,
							// simpleRules and tieredRules, each with rulesDFF. attributeRules adds
							// pricingMatrixes and tieredRules adds pricingTiers. The children of
							// those two, dimensions and rules, and headerDFF and lines, come from
							// DY under the keys discountlistsitemsattributerulespricingmatrixes
							// and discountlistsitemstieredrulespricingtiers.
							this.s.i("discountLists","discountLists, discountLists.accessSets , discountLists.items, discountLists.items.attributeRules, discountLists.items.attributeRules.rulesDFF , discountLists.items.attributeRules.pricingMatrixes, discountLists.items.simpleRules, discountLists.items.simpleRules.rulesDFF  , discountLists.items.tieredRules, discountLists.items.tieredRules.rulesDFF , discountLists.items.tieredRules.pricingTiers, discountLists.items.itemsDFF , discountLists.headerDFF ");
							this.s.i("orderPromises","orderPromises, orderPromises.AlternateOptions, orderPromises.AlternateOptions.PeggingDetails , orderPromises.FulFillmentLine, orderPromises.FulFillmentLine.PeggingDetails ");
							// items.charges, items.componentItems, items.coveredItems and
							// items.ratePlans each open a subtree. Under ratePlans.ratePlanCharges
							// this string goes to five segments with the root, for example
							// priceLists.items.ratePlans.ratePlanCharges.basePriceMatrixes. The
							// children of charges.pricingMatrixes and charges.pricingTiers, and
							// chargesDFF under componentCharges and coveredCharges, come from DY.
							this.s.i("priceLists","priceLists, priceLists.headerDFF , priceLists.accessSets , priceLists.items, priceLists.items.itemsDFF , priceLists.items.charges, priceLists.items.charges.chargesDFF , priceLists.items.charges.pricingMatrixes, priceLists.items.charges.pricingTiers, priceLists.items.componentItems, priceLists.items.componentItems.componentCharges , priceLists.items.coveredItems, priceLists.items.coveredItems.coveredCharges, priceLists.items.ratePlans, priceLists.items.ratePlans.ratePlanCharges , priceLists.items.ratePlans.ratePlanCharges.basePriceMatrixes, priceLists.items.ratePlans.ratePlanCharges.chargesDFF , priceLists.items.ratePlans.ratePlanCharges.pricingMatrixes, priceLists.items.ratePlans.ratePlanCharges.pricingTiers");
							this.s.i("pricingMatrixes","pricingMatrixes, pricingMatrixes.dimensions , pricingMatrixes.rules ");
							this.s.i("pricingSegments","pricingSegments");
							this.s.i("pricingStrategies","pricingStrategies, pricingStrategies.associatedDiscountLists, pricingStrategies.associatedDiscountLists.discountLists , pricingStrategies.associatedDiscountLists.DFF , pricingStrategies.associatedSegmentPriceLists, pricingStrategies.associatedSegmentPriceLists.DFF , pricingStrategies.associatedSegmentPriceLists.priceLists  , pricingStrategies.DFF ");
							this.s.i("pricingStrategyAssignments","pricingStrategyAssignments, pricingStrategyAssignments.pricingMatrixes, pricingStrategyAssignments.pricingMatrixes.dimensions , pricingStrategyAssignments.pricingMatrixes.rules ");
							this.s.i("pricingTiers","pricingTiers, pricingTiers.headerDFF , pricingTiers.lines, pricingTiers.lines.linesDFF ");
							// The largest OrderManagement string. Most children hang directly
							// under lines. A few go one step deeper, such as
							// lines.charges.chargeComponents and lines.project.projectDetails, and
							// totals.totalComponents sits at the root. DY adds totalComponents
							// below lines.charges.chargeComponents, a different path from the
							// root-level totals.totalComponents despite the shared final segment.
							this.s.i("salesOrdersForOrderHub","salesOrdersForOrderHub,  salesOrdersForOrderHub.attachments , salesOrdersForOrderHub.billToCustomer , salesOrdersForOrderHub.copyOrderReference , salesOrdersForOrderHub.additionalInformation , salesOrdersForOrderHub.holds , salesOrdersForOrderHub.lines ,salesOrdersForOrderHub.lines.amendSubscriptionReferences ,  salesOrdersForOrderHub.lines.assetTransactionDetails ,salesOrdersForOrderHub.lines.attachments ,salesOrdersForOrderHub.lines.billToCustomer ,salesOrdersForOrderHub.lines.billingPlans ,salesOrdersForOrderHub.lines.channelPrograms ,salesOrdersForOrderHub.lines.charges, salesOrdersForOrderHub.lines.charges.chargeComponents, salesOrdersForOrderHub.lines.coverageReferences ,salesOrdersForOrderHub.lines.coveredProductReferences ,salesOrdersForOrderHub.lines.additionalInformation ,salesOrdersForOrderHub.lines.dropShipRequisitionReference ,salesOrdersForOrderHub.lines.dropShipPurchaseOrderReference ,salesOrdersForOrderHub.lines.externalAssetReference ,salesOrdersForOrderHub.lines.externalFulfillmentSalesOrderReference ,salesOrdersForOrderHub.lines.holds ,salesOrdersForOrderHub.lines.internalOrderReference ,salesOrdersForOrderHub.lines.lineDetails ,salesOrdersForOrderHub.lines.lotSerials ,salesOrdersForOrderHub.lines.manualPriceAdjustments ,salesOrdersForOrderHub.lines.originalOrderReference ,salesOrdersForOrderHub.lines.payments ,salesOrdersForOrderHub.lines.priceAdjustments ,salesOrdersForOrderHub.lines.priceValidations, salesOrdersForOrderHub.lines.project, salesOrdersForOrderHub.lines.project.projectDetails ,salesOrdersForOrderHub.lines.salesCredits ,salesOrdersForOrderHub.lines.shipToCustomer ,salesOrdersForOrderHub.lines.supplyOrderReference ,salesOrdersForOrderHub.lines.transactionItemAttributes , salesOrdersForOrderHub.payments , salesOrdersForOrderHub.salesCredits , salesOrdersForOrderHub.shipToCustomer , salesOrdersForOrderHub.totals , salesOrdersForOrderHub.totals.totalComponents ");
							// The request resource names a smaller set of children than
							// salesOrdersForOrderHub. Its lines.charges lists both
							// chargeComponents and manualPriceAdjustments, and it adds
							// orderPreferences at the root.
							this.s.i("salesOrdersForOrderHubRequests","salesOrdersForOrderHubRequests, salesOrdersForOrderHubRequests.additionalInformation , salesOrdersForOrderHubRequests.billToCustomer , salesOrdersForOrderHubRequests.lines, salesOrdersForOrderHubRequests.lines.additionalInformation ,salesOrdersForOrderHubRequests.lines.billToCustomer, salesOrdersForOrderHubRequests.lines.billingPlans,salesOrdersForOrderHubRequests.lines.charges, salesOrdersForOrderHubRequests.lines.charges.chargeComponents, salesOrdersForOrderHubRequests.lines.charges.manualPriceAdjustments, salesOrdersForOrderHubRequests.lines.coveredProductReferences,salesOrdersForOrderHubRequests.lines.lotSerials , salesOrdersForOrderHubRequests.lines.manualPriceAdjustments,  salesOrdersForOrderHubRequests.lines.originalOrderReference, salesOrdersForOrderHubRequests.lines.payments, salesOrdersForOrderHubRequests.lines.project, salesOrdersForOrderHubRequests.lines.salesCredits , salesOrdersForOrderHubRequests.lines.shipToCustomer , salesOrdersForOrderHubRequests.lines.transactionItemAttributes ,salesOrdersForOrderHubRequests.orderPreferences , salesOrdersForOrderHubRequests.payments , salesOrdersForOrderHubRequests.salesCredits , salesOrdersForOrderHubRequests.shipToCustomer ");
							this.s.i("supplierTradeProfiles","supplierTradeProfiles");
							this.s.i("chargeDefinitionsLOV","chargeDefinitionsLOV");
							this.s.i("channelItemValidationOrganizations","channelItemValidationOrganizations");
							this.s.i("pricingBases","pricingBases");
							this.s.i("pricingMatrixClasses","pricingMatrixClasses");
							this.s.i("pricingMatrixTypes","pricingMatrixTypes");
							this.s.i("pricingParameters","pricingParameters");
							this.s.i("orderableUnitsOfMeasureLOV","orderableUnitsOfMeasureLOV");
							this.s.i("salesOrderActionRequests","salesOrderActionRequests,salesOrderActionRequests.requests,salesOrderActionRequests.requests.orderDetails");
							this.s.i("channelCustomerPrograms","channelCustomerPrograms,channelCustomerPrograms.attachments,channelCustomerPrograms.DFF,channelCustomerPrograms.customers,channelCustomerPrograms.notes,channelCustomerPrograms.productRules,channelCustomerPrograms.productRules.DFF");
							this.s.i("channelCustomerLumpSumPrograms","channelCustomerLumpSumPrograms,channelCustomerLumpSumPrograms.attachments,channelCustomerLumpSumPrograms.DFF,channelCustomerLumpSumPrograms.notes,channelCustomerLumpSumPrograms.productDistributions");
						}
						else {
							// Fifth literal in the chain. The block under it uses both camelCase
							// and PascalCase child names, for example versions beside
							// ItemClassPhases, following each resource's own naming.
							isOtherSchema = false == OG.YB(schemaName, "ProductLifecycleManagement");
							if( false == isOtherSchema ) {
								// ruleFolders appears under versions and again under itself,
								// configuratorModels.versions.ruleFolders.ruleFolders. This
								// matches the one-step self nesting of categoryHierarchies in
								// itemCatalogs below.
								this.s.i("configuratorModels","configuratorModels, configuratorModels.versions , configuratorModels.versions.ruleFolders, configuratorModels.versions.ruleFolders.extensionRules , configuratorModels.versions.ruleFolders.ruleFolders  ");
								this.s.i("configuratorWorkspaces","configuratorWorkspaces,configuratorWorkspaces.modelParticipants");
								this.s.i("crossReferenceRelationships","crossReferenceRelationships, crossReferenceRelationships.DFF , crossReferenceRelationships.translatableAttributes ");
								this.s.i("deletedItemEntities","deletedItemEntities");
								this.s.i("GTINRelationships","GTINRelationships, GTINRelationships.DFF , GTINRelationships.translatableAttributes ");
								this.s.i("ideas","ideas, ideas.Attachments , ideas.IdeaComment , ideas.IdeaTeam , ideas.IdeaVote ");
								this.s.i("itemBatches","itemBatches, itemBatches.itemBatchTranslations ");
								this.s.i("itemCategoryAssignments","itemCategoryAssignments");
								// categoryHierarchies is listed as a child of itself one level
								// down. attachments.attachmentDFF is the other two-level child;
								// the remaining four children are single segments.
								this.s.i("itemCatalogs","itemCatalogs, itemCatalogs.attachments, itemCatalogs.attachments.attachmentDFF , itemCatalogs.categoryHierarchies, itemCatalogs.categoryHierarchies.categoryHierarchies , itemCatalogs.DFF , itemCatalogs.functionalAreaAssignments , itemCatalogs.translatableAttributes ");
								this.s.i("itemCategories","itemCategories, itemCategories.attachments, itemCategories.attachments.attachmentDFF , itemCategories.DFF , itemCategories.translatableAttributes ");
								this.s.i("itemClasses","itemClasses, itemClasses.ItemClassPhases ");
								this.s.i("itemStructures","itemStructures, itemStructures.Component, itemStructures.Component.ComponentDFF , itemStructures.Component.ReferenceDesignator, itemStructures.Component.ReferenceDesignator.ReferenceDesignatorDFF , itemStructures.Component.SubstituteComponent, itemStructures.Component.SubstituteComponent.SubstituteComponentDFF , itemStructures.Component.WhereUsed  , itemStructures.StructureDFF ");
								this.s.i("itemTemplates","itemTemplates, itemTemplates.itemDFFs , itemTemplates.itemEFFs , itemTemplates.itemGlobalDFFs , itemTemplates.itemRevisions, itemTemplates.itemRevisions.DFFs , itemTemplates.itemRevisions.EFFs  , itemTemplates.itemTranslations ");
								this.s.i("itemsLOV","itemsLOV, itemsLOV.CrossReferenceRelationships , itemsLOV.ItemDFF , itemsLOV.GTINRelationships , itemsLOV.ItemCategories , itemsLOV.RelatedItemRelationships , itemsLOV.SpokeSystemItemRelationships , itemsLOV.TradingPartnerItemRelationships ");
								// Child names are PascalCase, and ItemRevision carries its own
								// DFF, EffCategory, attachment and translation children.
								// ItemAttachment.AttachedDocumentsDFF and
								// ItemSupplierAssociation.ItemSupplierEffCategory are the other
								// two-level paths.
								this.s.i("itemsV2","itemsV2, itemsV2.ItemDFF , itemsV2.ItemEffCategory , itemsV2.ItemGlobalDFF , itemsV2.ItemAttachment, itemsV2.ItemAttachment.AttachedDocumentsDFF  , itemsV2.ItemRevision, itemsV2.ItemRevision.ItemRevisionDFF , itemsV2.ItemRevision.ItemRevisionEffCategory , itemsV2.ItemRevision.RevisionAttachment , itemsV2.ItemRevision.ItemRevisionTranslation , itemsV2.ItemTranslation , itemsV2.ItemCategory , itemsV2.ItemSupplierAssociation, itemsV2.ItemSupplierAssociation.ItemSupplierEffCategory ");
								this.s.i("newItemRequests","newItemRequests, newItemRequests.attachments , newItemRequests.newItemRequestsDFF , newItemRequests.newItemRequestAffectedItems, newItemRequests.newItemRequestAffectedItems.newItemRequestLineTranslations  ");
								// Goes to
								// changeOrderAffectedObject.changeOrderAffectedItemStructure.affectedItemStructureComponent.
								// The substitute-component and reference-designator children of
								// that component come from DY under the key that begins
								// productchangeordersv2.
								this.s.i("productChangeOrdersV2","productChangeOrdersV2, productChangeOrdersV2.changeOrderDFF , productChangeOrdersV2.changeOrderAffectedObject, productChangeOrdersV2.changeOrderAffectedObject.changeOrderAffectedObjectDFF , productChangeOrdersV2.changeOrderAffectedObject.changeOrderAffectedItemAML , productChangeOrdersV2.changeOrderAffectedObject.changeOrderAffectedItemAttachment , productChangeOrdersV2.changeOrderAffectedObject.changeOrderAffectedItemStructure, productChangeOrdersV2.changeOrderAffectedObject.changeOrderAffectedItemStructure.affectedItemStructureComponent, productChangeOrdersV2.changeOrderAffectedObject.changeOrderAffectedItem , productChangeOrdersV2.changeOrderAttachments , productChangeOrdersV2.changeOrderNextStatuses , productChangeOrdersV2.changeOrderParticipants , productChangeOrdersV2.changeOrderRelationships , productChangeOrdersV2.changeOrderTasks , productChangeOrdersV2.changeOrderTeam ");
								this.s.i("productChangeRequests","productChangeRequests, productChangeRequests.changeRequestAffectedObject, productChangeRequests.changeRequestAffectedObject.changeRequestAffectedObjectDFF  , productChangeRequests.changeRequestDFF , productChangeRequests.changeRequestAttachments , productChangeRequests.changeRequestNextStatuses , productChangeRequests.changeRequestParticipants , productChangeRequests.changeRequestRelationships , productChangeRequests.changeRequestTasks , productChangeRequests.changeRequestTeam ");
								this.s.i("productConcepts","productConcepts, productConcepts.ConceptStructure, productConcepts.ConceptStructure.Attachments , productConcepts.ConceptStructure.Metrics , productConcepts.ConceptStructure.Relationships  , productConcepts.Proposal , productConcepts.Relationships , productConcepts.Team ");
								this.s.i("productManagementDataSecurities","productManagementDataSecurities, productManagementDataSecurities.PmItemDetailsPVO ");
								this.s.i("productProposals","productProposals, productProposals.Attachments ,  productProposals.Cost ,  productProposals.NextStatuses ,  productProposals.Relationships ,  productProposals.Resource ,  productProposals.Revenue ,  productProposals.Team ,  productProposals.ProposalVersions  ");
								this.s.i("productUploads","productUploads");
								this.s.i("qualityActions","qualityActions, qualityActions.AffectedObjects , qualityActions.Attachments , qualityActions.Relationships , qualityActions.Security , qualityActions.WorkflowApprovers ");
								this.s.i("qualityCorrectiveAndPreventiveActions","qualityCorrectiveAndPreventiveActions, qualityCorrectiveAndPreventiveActions.correctiveActionAffectedObject, qualityCorrectiveAndPreventiveActions.correctiveActionAffectedObject.correctiveActionAffectedObjectDFF , qualityCorrectiveAndPreventiveActions.correctiveActionDFF , qualityCorrectiveAndPreventiveActions.correctiveActionAttachments , qualityCorrectiveAndPreventiveActions.correctiveActionNextStatuses , qualityCorrectiveAndPreventiveActions.correctiveActionParticipants , qualityCorrectiveAndPreventiveActions.correctiveActionRelationships, qualityCorrectiveAndPreventiveActions.correctiveActionTasks , qualityCorrectiveAndPreventiveActions.correctiveActionTeam  ");
								this.s.i("qualityIssues","qualityIssues, qualityIssues.AffectedObjects , qualityIssues.Attachments , qualityIssues.Relationships , qualityIssues.Security , qualityIssues.WorkflowApprovers ");
								this.s.i("qualityProblemReports","qualityProblemReports, qualityProblemReports.problemReportAffectedObject, qualityProblemReports.problemReportAffectedObject.problemReportAffectedObjectDFF  , qualityProblemReports.problemReportDFF , qualityProblemReports.problemReportAttachments , qualityProblemReports.problemReportNextStatuses , qualityProblemReports.problemReportParticipants , qualityProblemReports.problemReportRelationships , qualityProblemReports.problemReportTasks , qualityProblemReports.problemReportTeam ");
								this.s.i("relatedItemRelationships","relatedItemRelationships, relatedItemRelationships.DFF , relatedItemRelationships.translatableAttributes ");
								this.s.i("relatedItemTypes","relatedItemTypes");
								this.s.i("requirementSpecifications","requirementSpecifications, requirementSpecifications.RequirementTeam , requirementSpecifications.RequirementVersion, requirementSpecifications.RequirementVersion.Attachments, requirementSpecifications.RequirementVersion.RequirementLineItem, requirementSpecifications.RequirementVersion.RequirementLineItem.Attachments   ");
								this.s.i("spokeSystemItemRelationships","spokeSystemItemRelationships, spokeSystemItemRelationships.DFF , spokeSystemItemRelationships.translatableAttributes ");
								this.s.i("supplierProducts","supplierProducts, supplierProducts.associatedSupplierOrganizations, supplierProducts.associatedSupplierOrganizations.associatedSupplierOrganizationEFFs  , supplierProducts.attachments , supplierProducts.categories , supplierProducts.EFFs , supplierProducts.packs, supplierProducts.packs.packComponents  , supplierProducts.productRelationships , supplierProducts.revisions, supplierProducts.revisions.revisionEFFs , supplierProducts.translations ");
								this.s.i("tradingPartnerItemRelationships","tradingPartnerItemRelationships, tradingPartnerItemRelationships.DFF  , tradingPartnerItemRelationships.translatableAttributes ");
								this.s.i("tradingPartnerItems","tradingPartnerItems, tradingPartnerItems.Attachments , tradingPartnerItems.Attachments.AttachmentDFF , tradingPartnerItems.DFF");
								this.s.i("clipboardEntries","clipboardEntries");
								this.s.i("manufacturerESAvailableAttributes","manufacturerESAvailableAttributes");
								this.s.i("manufacturers","manufacturers");
								this.s.i("productChangeTypes","productChangeTypes");
								this.s.i("suppliersLOV","suppliersLOV");
							}
							else {
								// Sixth literal. The SCMCommon block holds twenty-five calls, many
								// of them for b2b resources near its end.
								isOtherSchema = false == OG.YB(schemaName, "SCMCommon");
								if( false == isOtherSchema ) {
									// Both inboundTrackingRules and shippingMethods list
									// organizationAssociations, so that final segment name means
									// different collections depending on the parent.
									this.s.i("carriers","carriers, carriers.contacts , carriers.DFF , carriers.inboundTrackingRules, carriers.inboundTrackingRules.organizationAssociations , carriers.inboundTrackingRules.parameters  , carriers.shippingMethods, carriers.shippingMethods.DFF , carriers.shippingMethods.organizationAssociations   ");
									this.s.i("defaultExpenditureTypesForSupplyChain","defaultExpenditureTypesForSupplyChain");
									this.s.i("inventoryOrganizations","inventoryOrganizations, inventoryOrganizations.invOrgParameters, inventoryOrganizations.invOrgParameters.organizationParameterDFF , inventoryOrganizations.plantParameters ");
									this.s.i("itemUnitOfMeasureConversions","itemUnitOfMeasureConversions");
									this.s.i("packagingStrings","packagingStrings");
									this.s.i("projectAttributeDefaultsForSupplyChain","projectAttributeDefaultsForSupplyChain, projectAttributeDefaultsForSupplyChain.DFF ");
									this.s.i("projectTypeCostExclusionsForSupplyChain","projectTypeCostExclusionsForSupplyChain");
									this.s.i("scheduleExceptions","scheduleExceptions");
									this.s.i("schedules","schedules, schedules.scheduleExceptionAssociations , schedules.scheduleWorkdayPatterns ");
									this.s.i("shifts","shifts,shifts.shiftDetails");
									this.s.i("transitTimes","transitTimes, transitTimes.shippingMethods,transitTimes.shippingMethods.DFF  ");
									this.s.i("unitOfMeasureClasses","unitOfMeasureClasses, unitOfMeasureClasses.DFF , unitOfMeasureClasses.interclassConversions ");
									this.s.i("unitsOfMeasure","unitsOfMeasure, unitsOfMeasure.DFF , unitsOfMeasure.intraclassConversions ");
									this.s.i("workdayPatterns","workdayPatterns, workdayPatterns.workdayPatternShifts ");
									this.s.i("inventoryOrganizationsLOV","inventoryOrganizationsLOV");
									this.s.i("b2bAccountNumbers","b2bAccountNumbers");
									this.s.i("productionCalendarShiftExceptions","productionCalendarShiftExceptions");
									this.s.i("workCenterResourceExceptions","workCenterResourceExceptions");
									this.s.i("inventoryOrganizationsOpenLOV","inventoryOrganizationsOpenLOV");
									this.s.i("b2bApplicationPartners","b2bApplicationPartners, b2bApplicationPartners.documents ");
									this.s.i("b2bLocationCodes","b2bLocationCodes");
									this.s.i("b2bMessageDefinitions","b2bMessageDefinitions, b2bMessageDefinitions.b2bLocationAssignments ");
									this.s.i("b2bMessageTransactions","b2bMessageTransactions, b2bMessageTransactions.deliveryAttempts , b2bMessageTransactions.receiptConfirmations ");
									this.s.i("b2bServiceProviders","b2bServiceProviders, b2bServiceProviders.deliveryMethods , b2bServiceProviders.inboundCollaborationMessages, b2bServiceProviders.inboundCollaborationMessages.domainValueMaps , b2bServiceProviders.outboundCollaborationMessages, b2bServiceProviders.outboundCollaborationMessages.domainValueMaps  , b2bServiceProviders.documents ");
									// messageProcessingRules appears under three parents:
									// inboundCollaborationMessages, outboundCollaborationMessages
									// and documents. domainValueMaps appears under both message
									// kinds, in the same pattern as b2bServiceProviders just
									// above.
									this.s.i("b2bTradingPartners","b2bTradingPartners, b2bTradingPartners.b2bServiceProviders , b2bTradingPartners.confirmationCodes , b2bTradingPartners.deliveryMethods , b2bTradingPartners.inboundCollaborationMessages, b2bTradingPartners.inboundCollaborationMessages.domainValueMaps , b2bTradingPartners.inboundCollaborationMessages.messageProcessingRules  , b2bTradingPartners.outboundCollaborationMessages, b2bTradingPartners.outboundCollaborationMessages.domainValueMaps , b2bTradingPartners.outboundCollaborationMessages.messageProcessingRules  , b2bTradingPartners.documents, b2bTradingPartners.documents.messageProcessingRules  ");
								}
								else {
									// Last literal in the chain. If OG.YB returns false here too,
									// the else below throws, and no s.i call of this method runs.
									isOtherSchema = false == OG.YB(schemaName, "SupplyChainPlanning");
									if( false == isOtherSchema ) {
										this.s.i("sourceSystemsLOV","sourceSystemsLOV");
										this.s.i("demandPlansLOV","demandPlansLOV");
										this.s.i("demandMeasuresLOV","demandMeasuresLOV");
										this.s.i("analysisHierarchies","analysisHierarchies, analysisHierarchies.AnalysisHierarchyLocations ");
										this.s.i("backlogManagementPlans","backlogManagementPlans, backlogManagementPlans.allocations , backlogManagementPlans.demands , backlogManagementPlans.releases , backlogManagementPlans.runs ");
										this.s.i("dataCollections","dataCollections");
										// supplyPlans further down uses the same tree:
										// PlanningDemands with EndPeggedSupplies, PeggedSupplies
										// and PlanningAttributes; PlanningSupplies with
										// PeggedDemands, PlanningAttributes and UpstreamSupplies;
										// and Runs. A change to one of these child lists can be
										// checked against the other.
										this.s.i("demandAndSupplyPlans","demandAndSupplyPlans, demandAndSupplyPlans.PlanningDemands, demandAndSupplyPlans.PlanningDemands.EndPeggedSupplies , demandAndSupplyPlans.PlanningDemands.PeggedSupplies , demandAndSupplyPlans.PlanningDemands.PlanningAttributes  , demandAndSupplyPlans.PlanningSupplies, demandAndSupplyPlans.PlanningSupplies.PeggedDemands , demandAndSupplyPlans.PlanningSupplies.PlanningAttributes , demandAndSupplyPlans.PlanningSupplies.UpstreamSupplies  , demandAndSupplyPlans.Runs ");
										this.s.i("demandPlans","demandPlans, demandPlans.Runs");
										this.s.i("measureCopySets","measureCopySets");
										// simulationSets further down lists the same children in
										// the same order: BillOfResources with AlternateResources
										// and SubstituteComponents, Items, PlanningDemands,
										// PlanningSupplies, Resources with ResourceCapacities,
										// SupplierCapacities and SupplierItems.
										this.s.i("planInputs","planInputs, planInputs.BillOfResources, planInputs.BillOfResources.AlternateResources , planInputs.BillOfResources.SubstituteComponents  , planInputs.Items, planInputs.PlanningDemands, planInputs.PlanningDemands.PlanningAttributes , planInputs.PlanningSupplies, planInputs.PlanningSupplies.PlanningAttributes , planInputs.Resources, planInputs.Resources.ResourceCapacities , planInputs.SupplierCapacities, planInputs.SupplierItems ");
										this.s.i("planningClusters","planningClusters, planningClusters.ClusterLocations , planningClusters.ClusterMembers ");
										this.s.i("planningItems","planningItems");
										this.s.i("planningSegmentGroups","planningSegmentGroups, planningSegmentGroups.ExecutePartsSegmentation , planningSegmentGroups.SegmentationResults ");
										this.s.i("productionSchedulingItemCatalogs","productionSchedulingItemCatalogs, productionSchedulingItemCatalogs.itemCategories ");
										this.s.i("productionSchedulingItemClassAttributeGroups","productionSchedulingItemClassAttributeGroups");
										this.s.i("productionSchedulingItemClasses","productionSchedulingItemClasses");
										this.s.i("productionSchedulingManufacturingAttributeGroups","productionSchedulingManufacturingAttributeGroups");
										this.s.i("productionSchedulingOrganizations","productionSchedulingOrganizations, productionSchedulingOrganizations.attributeSequences, productionSchedulingOrganizations.attributeSequences.attributeValueSequences  , productionSchedulingOrganizations.attributes, productionSchedulingOrganizations.attributes.attributeValues  , productionSchedulingOrganizations.changeoverRules , productionSchedulingOrganizations.itemClassAttributeGroups , productionSchedulingOrganizations.itemParameters , productionSchedulingOrganizations.manufacturingAttributeGroups , productionSchedulingOrganizations.resourceAttributes , productionSchedulingOrganizations.resourceGroups , productionSchedulingOrganizations.resourceGroups.groupMembers , productionSchedulingOrganizations.resourceParameters , productionSchedulingOrganizations.resourceRelationships ");
										// The longest string in the SupplyChainPlanning block.
										// Most children hang directly under
										// productionSchedulingPlans. workOrders.operations and
										// workOrderOperations both reach operationMaterials and
										// operationResources, the deepest paths here at four
										// segments with the root. calendarEvents appears both at
										// the root and under calendars.
										this.s.i("productionSchedulingPlans","productionSchedulingPlans, productionSchedulingPlans.assets , productionSchedulingPlans.attributes, productionSchedulingPlans.attributes.attributeValues  , productionSchedulingPlans.calendarEvents , productionSchedulingPlans.calendars, productionSchedulingPlans.calendars.calendarEvents  , productionSchedulingPlans.changeoverInstances, productionSchedulingPlans.changeoverInstances.changeoverInstanceDetails  , productionSchedulingPlans.changeoverRules , productionSchedulingPlans.demandEvents , productionSchedulingPlans.items, productionSchedulingPlans.items.onHoldLots  , productionSchedulingPlans.changeoverTimeMeasures , productionSchedulingPlans.lateDemandMeasures , productionSchedulingPlans.lateWorkOrderMeasures , productionSchedulingPlans.resourceUtilizationMeasures , productionSchedulingPlans.scheduleMeasures , productionSchedulingPlans.peggingRelationships , productionSchedulingPlans.planStatus, productionSchedulingPlans.planStatus.planStatusDetails  , productionSchedulingPlans.reservations , productionSchedulingPlans.resourceCalendars , productionSchedulingPlans.resourceChangeoverSequences , productionSchedulingPlans.resourceGroups, productionSchedulingPlans.resourceGroups.groupMembers  , productionSchedulingPlans.resourceOperationSequences , productionSchedulingPlans.resourceRelationships , productionSchedulingPlans.assignedAttributeValues, productionSchedulingPlans.resourceGroupUtilization,productionSchedulingPlans.resourceUsageLevels , productionSchedulingPlans.resourceUtilization , productionSchedulingPlans.resources, productionSchedulingPlans.resources.usageLevels  , productionSchedulingPlans.schedulingResources , productionSchedulingPlans.selectedItemCategories , productionSchedulingPlans.supplyEvents , productionSchedulingPlans.workOrderOperationAlternateResources , productionSchedulingPlans.workOrderOperationAttributes , productionSchedulingPlans.workOrderOperations , productionSchedulingPlans.workOrderOperations.operationMaterials , productionSchedulingPlans.workOrderOperations.operationResources , productionSchedulingPlans.workOrderTemporalRelations , productionSchedulingPlans.workOrders, productionSchedulingPlans.workOrders.demands , productionSchedulingPlans.workOrders.operations , productionSchedulingPlans.workOrders.operations.operationMaterials, productionSchedulingPlans.workOrders.operations.operationResources ");
										this.s.i("replenishmentPlans","replenishmentPlans, replenishmentPlans.PlanningDemands , replenishmentPlans.PlanningSupplies , replenishmentPlans.Runs ");
										this.s.i("replenishmentPolicyAssignmentSets","replenishmentPolicyAssignmentSets, replenishmentPolicyAssignmentSets.ItemLocationLevelPolicyOverrides , replenishmentPolicyAssignmentSets.PolicySegmentParameters , replenishmentPolicyAssignmentSets.PolicySegments ");
										this.s.i("salesAndOperationsPlans","salesAndOperationsPlans, salesAndOperationsPlans.Runs ");
										this.s.i("simulationSets","simulationSets, simulationSets.BillOfResources, simulationSets.BillOfResources.AlternateResources , simulationSets.BillOfResources.SubstituteComponents  , simulationSets.Items , simulationSets.PlanningDemands, simulationSets.PlanningDemands.PlanningAttributes  , simulationSets.PlanningSupplies, simulationSets.PlanningSupplies.PlanningAttributes , simulationSets.Resources, simulationSets.Resources.ResourceCapacities  , simulationSets.SupplierCapacities , simulationSets.SupplierItems ");
										this.s.i("sourcingAssignmentSets","sourcingAssignmentSets, sourcingAssignmentSets.SourcingAssignments ");
										this.s.i("sourcingRules","sourcingRules,sourcingRules.Destinations , sourcingRules.Destinations.Sources, sourcingRules.Destinations.Sources.Exclusions  ");
										this.s.i("supplyChainPlans","supplyChainPlans, supplyChainPlans.Archives , supplyChainPlans.Deletes , supplyChainPlans.Duplicates , supplyChainPlans.LoadMeasuresJobs , supplyChainPlans.MetadataExtracts, supplyChainPlans.MetadataExtracts.Columns  , supplyChainPlans.PlanningTables, supplyChainPlans.PlanningTables.Data  , supplyChainPlans.PublishData , supplyChainPlans.RefreshMeasuresJobs , supplyChainPlans.Releases ");
										this.s.i("supplyPlans","supplyPlans, supplyPlans.PlanningDemands, supplyPlans.PlanningDemands.EndPeggedSupplies , supplyPlans.PlanningDemands.PeggedSupplies , supplyPlans.PlanningDemands.PlanningAttributes  , supplyPlans.PlanningSupplies, supplyPlans.PlanningSupplies.PeggedDemands , supplyPlans.PlanningSupplies.PlanningAttributes , supplyPlans.PlanningSupplies.UpstreamSupplies  , supplyPlans.Runs ");
										this.s.i("supplySources","supplySources");
										this.s.i("buyerPlanningImplementLocationsLOV","buyerPlanningImplementLocationsLOV");
										this.s.i("buyerPlansLOV","buyerPlansLOV");
										this.s.i("forecastingProfiles","forecastingProfiles,forecastingProfiles.forecastingParameters");
										this.s.i("collaborationPlanningCalendarsLOV","collaborationPlanningCalendarsLOV");
										this.s.i("collaborationPlanningTimeLevelsLOV","collaborationPlanningTimeLevelsLOV");
										this.s.i("collaborationBusinessUnitResolutionRules","collaborationBusinessUnitResolutionRules");
										this.s.i("collaborationCustomerDemandMeasureQuantities","collaborationCustomerDemandMeasureQuantities");
										this.s.i("collaborationCustomerDemandRequests","collaborationCustomerDemandRequests, collaborationCustomerDemandRequests.details , collaborationCustomerDemandRequests.requestStatusDetails ");
										this.s.i("collaborationCustomerDemandUploads","collaborationCustomerDemandUploads, collaborationCustomerDemandUploads.statusDetails ");
										this.s.i("collaborationCustomerDemands","collaborationCustomerDemands, collaborationCustomerDemands.measureAttributes , collaborationCustomerDemands.measureQuantities ");
										this.s.i("collaborationDemandPlanners","collaborationDemandPlanners, collaborationDemandPlanners.dataAccessSecurity , collaborationDemandPlanners.documentVisibility ");
										this.s.i("collaborationDocumentDefinitions","collaborationDocumentDefinitions, collaborationDocumentDefinitions.documentActions, collaborationDocumentDefinitions.documentActions.documentActionParticipants  , collaborationDocumentDefinitions.documentParameters , collaborationDocumentDefinitions.measures, collaborationDocumentDefinitions.measures.measureActions, collaborationDocumentDefinitions.measures.measureActions.measureActionParticipants  , collaborationDocumentDefinitions.measures.measureParameters  ");
										this.s.i("collaborationDocumentMetadata","collaborationDocumentMetadata, collaborationDocumentMetadata.documentMeasureMetadata ");
										this.s.i("collaborationOrderForecastHistory","collaborationOrderForecastHistory, collaborationOrderForecastHistory.aggregatedQuantities , collaborationOrderForecastHistory.commitQuantities , collaborationOrderForecastHistory.forecastQuantities , collaborationOrderForecastHistory.referenceQuantities ");
										this.s.i("collaborationOrderForecastRequests","collaborationOrderForecastRequests, collaborationOrderForecastRequests.details , collaborationOrderForecastRequests.requestStatusDetails ");
										this.s.i("collaborationOrderForecasts","collaborationOrderForecasts, collaborationOrderForecasts.commitQuantities , collaborationOrderForecasts.exceptionQuantities , collaborationOrderForecasts.forecastQuantities , collaborationOrderForecasts.referenceQuantities ");
										this.s.i("collaborationParameters","collaborationParameters");
										this.s.i("collaborationPlanners","collaborationPlanners, collaborationPlanners.dataAccessSecurity ");
										this.s.i("collaborationPlans","collaborationPlans");
										this.s.i("collaborationRelationshipCandidates","collaborationRelationshipCandidates");
										this.s.i("collaborationRelationships","collaborationRelationships, collaborationRelationships.collaborationPlanners");
										this.s.i("collaborationSupplierOnHandQuantities","collaborationSupplierOnHandQuantities");
										this.s.i("collaborationSupplyDataUploads","collaborationSupplyDataUploads, collaborationSupplyDataUploads.statusDetails ");
										this.s.i("collaborationSyncProfiles","collaborationSyncProfiles, collaborationSyncProfiles.measureMappings , collaborationSyncProfiles.notifications ");
										this.s.i("collaborationSynchronizationDetails","collaborationSynchronizationDetails");
										this.s.i("collaborationUploadCounts","collaborationUploadCounts");
										this.s.i("vmiAnalysts","vmiAnalysts, vmiAnalysts.dataAccessSecurity ");
										this.s.i("vmiItems","vmiItems, vmiItems.minimumMaximumHistory ");
										this.s.i("vmiRelationships","vmiRelationships, vmiRelationships.vmiSubinventories ");
										this.s.i("vmiReplenishmentRequests","vmiReplenishmentRequests, vmiReplenishmentRequests.ReplenishmentLifeCycle , vmiReplenishmentRequests.ReplenishmentRequestErrors ");
										this.s.i("collaborationContactsLOV","collaborationContactsLOV");
										this.s.i("collaborationCustomersLOV","collaborationCustomersLOV, collaborationCustomersLOV.sitesLOV ");
										this.s.i("collaborationDocumentMeasuresLOV","collaborationDocumentMeasuresLOV");
										this.s.i("collaborationDocumentTypesLOV","collaborationDocumentTypesLOV");
										this.s.i("collaborationMeasureParametersLOV","collaborationMeasureParametersLOV");
										this.s.i("collaborationMeasureTypesLOV","collaborationMeasureTypesLOV");
										this.s.i("collaborationSyncProfilesLOV","collaborationSyncProfilesLOV, collaborationSyncProfilesLOV.measureMappingsLOV ");
									}
									else {
										// Everything from here to the throw runs only when OG.YB
										// returned false for all seven literals.
										string errorCode = "500";
										// The format starts with a space and has a single {0}
										// placeholder, which lines up with the one-element
										// argument array built next.
										string messageFormat = " A schema could not be found that matches {0}.";
										// Holds the schemaName exactly as received, so the message
										// reports the unmatched value without trimming or case
										// changes.
										string[] messageArgs = new string[] { schemaName };
										// OG.XK receives the format and the argument array, and
										// its result becomes the YT message alongside the code
										// "500". Throwing here also skips the ten common calls
										// below, so this.s keeps the new, untouched IYF.
										throw new YT(errorCode, OG.XK(messageFormat, messageArgs));
									}
								}
							}
						}
					}
				}
			}
			// Runs after any of the seven blocks, since the only path that does not reach it
			// throws. These ten calls give every accepted schema the same shared resources. Each
			// passes a bare name with no child paths.
			this.s.i("userAccountsLOV","userAccountsLOV");
			this.s.i("standardLookupsLOV","standardLookupsLOV");
			this.s.i("rolesLOV","rolesLOV");
			this.s.i("ratedCurrencies","ratedCurrencies");
			this.s.i("noteTypes","noteTypes");
			this.s.i("fndStaticLookups","fndStaticLookups");
			// These three keys, and the one at the end of the method, start with an upper-case
			// letter, as does GTINRelationships, while most names in the method start in lower
			// case. Each is passed exactly as written.
			this.s.i("FlexFndPvsCharacterIdCharacterValues","FlexFndPvsCharacterIdCharacterValues");
			this.s.i("FlexFndPvsCharacterValues","FlexFndPvsCharacterValues");
			this.s.i("FlexFndPvsNumberIdCharacterValues","FlexFndPvsNumberIdCharacterValues");
			// The second argument ends in a space that the first does not have, so the two strings
			// differ by that character.
			this.s.i("FlexFndDffDescriptiveFlexfieldContexts","FlexFndDffDescriptiveFlexfieldContexts ");
		}

		/// <summary>
		/// Makes twenty-eight eaw.i calls with literal arguments and uses neither this.s nor any
		/// schema name, so its calls are the same whichever schema UD selected. Each key spells the
		/// root resource and the segments of a path with the dots removed. Each value lists that
		/// path's children one level further down, written relative to the root and joined by
		/// commas without spaces. Most keys match a path named in one of UD's strings.
		/// </summary>
		public override void DY() {
			// Worked example of the pattern. The key joins receivingReceiptRequests, lines,
			// lotSerialItemLots and lotSerialItemSerials. The two values drop the root and add one
			// segment each: lines.lotSerialItemLots.lotSerialItemSerials.serialAttributesDFF and
			// its serialNumbersDFF sibling.
			eaw.i("receivingreceiptrequestslineslotserialitemlotslotserialitemserials", "lines.lotSerialItemLots.lotSerialItemSerials.serialAttributesDFF,lines.lotSerialItemLots.lotSerialItemSerials.serialNumbersDFF");
			// Seven children of packedLines under
			// shipmentTransactionRequests.shipments.outerPackingUnits. The value paths begin at
			// shipments because the root shipmentTransactionRequests is left out, as in every
			// value here.
			eaw.i("shipmenttransactionrequestsshipmentsouterpackingunitspackedlines", "shipments.outerPackingUnits.packedLines.attachments,shipments.outerPackingUnits.packedLines.costs,shipments.outerPackingUnits.packedLines.errors,shipments.outerPackingUnits.packedLines.DFF,shipments.outerPackingUnits.packedLines.lots,shipments.outerPackingUnits.packedLines.notes,shipments.outerPackingUnits.packedLines.serials");
			eaw.i("shipmenttransactionrequestsshipmentsouterpackingunitscosts", "shipments.outerPackingUnits.costs.errors,shipments.outerPackingUnits.costs.DFF");
			// innerPackingUnits.innerPackingUnits appears among the values, so this level again
			// names a child with its own name, like the nested packing units in UD's inventory
			// block.
			eaw.i("shipmenttransactionrequestsshipmentsouterpackingunitsinnerpackingunits", "shipments.outerPackingUnits.innerPackingUnits.attachments,shipments.outerPackingUnits.innerPackingUnits.costs,shipments.outerPackingUnits.innerPackingUnits.errors,shipments.outerPackingUnits.innerPackingUnits.DFF,shipments.outerPackingUnits.innerPackingUnits.innerPackingUnits,shipments.outerPackingUnits.innerPackingUnits.notes,shipments.outerPackingUnits.innerPackingUnits.packedLines");
			// This call and the two after it cover the unpackedLines branch: costs gets errors and
			// DFF, lots gets errors and serials, and serials gets errors and two descriptive
			// children.
			eaw.i("shipmenttransactionrequestsshipmentsunpackedlinescosts", "shipments.unpackedLines.costs.errors,shipments.unpackedLines.costs.DFF");
			eaw.i("shipmenttransactionrequestsshipmentsunpackedlineslots", "shipments.unpackedLines.lots.errors,shipments.unpackedLines.lots.serials");
			eaw.i("shipmenttransactionrequestsshipmentsunpackedlinesserials", "shipments.unpackedLines.serials.errors,shipments.unpackedLines.serials.attributeDFF,shipments.unpackedLines.serials.standardDFF");
			// For the shipments resource the values begin at outerPackingUnits, one segment below
			// the root. The key's leading shipments is the root and does not appear in the values.
			eaw.i("shipmentsouterpackingunitsshipmentlinesshipmentlineserials", "outerPackingUnits.shipmentLines.shipmentLineSerials.attributeDFF,outerPackingUnits.shipmentLines.shipmentLineSerials.standardDFF,outerPackingUnits.shipmentLines.shipmentLineSerials.serialNumbers");
			eaw.i("shipmentsouterpackingunitsshipmentlinesshipmentlinecosts", "outerPackingUnits.shipmentLines.shipmentLineCosts.shippingCostsDFF");
			// Covers the unpacked branch's serialNumbers level. UD's shipments string stops at
			// unpackedShipmentLines.shipmentLineSerials.serialNumbers, and these two descriptive
			// children sit one level below it.
			eaw.i("shipmentsunpackedshipmentlinesshipmentlineserialsserialnumbers", "unpackedShipmentLines.shipmentLineSerials.serialNumbers.attributeDFF,unpackedShipmentLines.shipmentLineSerials.serialNumbers.standardDFF");
			// Traced: the key is supplyRequests.supplyOrderLines.buySupply.distributionDetails
			// with the dots removed, and the value adds projectDFF below distributionDetails. The
			// next two calls repeat this for makeSupply and transferSupply.
			eaw.i("supplyrequestssupplyorderlinesbuysupplydistributiondetails", "supplyOrderLines.buySupply.distributionDetails.projectDFF");
			eaw.i("supplyrequestssupplyorderlinesmakesupplydistributiondetails", "supplyOrderLines.makeSupply.distributionDetails.projectDFF");
			eaw.i("supplyrequestssupplyorderlinestransfersupplydistributiondetails", "supplyOrderLines.transferSupply.distributionDetails.projectDFF");
			// The key starts with the Maintenance resource maintenanceWorkOrders. The value's
			// final segment, WorkOrderOperationResourceInstanceDFF, differs from the Manufacturing
			// workOrders entry on the next line.
			eaw.i("maintenanceworkordersworkorderoperationworkorderoperationresourceworkorderoperationresourceinstance", "WorkOrderOperation.WorkOrderOperationResource.WorkOrderOperationResourceInstance.WorkOrderOperationResourceInstanceDFF");
			// The key starts with the Manufacturing resource workOrders. The value ends in
			// WOOperationResourceInstanceDFF, the same DFF name UD lists under
			// workOrders.WorkOrderResource.WorkOrderOperationResourceInstance.
			eaw.i("workordersworkorderoperationworkorderoperationresourceworkorderoperationresourceinstance", "WorkOrderOperation.WorkOrderOperationResource.WorkOrderOperationResourceInstance.WOOperationResourceInstanceDFF");
			// Adds two children, Attachments and ResultEvaluation, below
			// inspectionEvents.Sample.SampleDisposition.SampleResult. Their paths begin at Sample,
			// because the root is omitted.
			eaw.i("inspectioneventssamplesampledispositionsampleResult", "Sample.SampleDisposition.SampleResult.Attachments,Sample.SampleDisposition.SampleResult.ResultEvaluation");
			// This call and the next cover the pricing children inside discountLists.
			// pricingMatrixes gets dimensions and rules, and pricingTiers gets headerDFF and
			// lines, the same names UD gives the top-level pricingMatrixes and pricingTiers
			// resources.
			eaw.i("discountlistsitemsattributerulespricingmatrixes", "items.attributeRules.pricingMatrixes.dimensions,items.attributeRules.pricingMatrixes.rules");
			eaw.i("discountlistsitemstieredrulespricingtiers", "items.tieredRules.pricingTiers.headerDFF,items.tieredRules.pricingTiers.lines");
			// This call and the four after it cover priceLists.items: charges.pricingMatrixes,
			// charges.pricingTiers, componentItems.componentCharges, coveredItems.coveredCharges
			// and ratePlans.ratePlanCharges. The ratePlanCharges values repeat the four children
			// already named under that path in UD's priceLists string.
			eaw.i("pricelistsitemschargespricingmatrixes", "items.charges.pricingMatrixes.dimensions,items.charges.pricingMatrixes.rules");
			eaw.i("pricelistsitemschargespricingtiers", "items.charges.pricingTiers.headerDFF,items.charges.pricingTiers.lines");
			eaw.i("pricelistsitemscomponentitemscomponentcharges", "items.componentItems.componentCharges.chargesDFF");
			eaw.i("pricelistsitemscovereditemscoveredcharges", "items.coveredItems.coveredCharges.chargesDFF");
			eaw.i("pricelistsitemsrateplansrateplancharges", "items.ratePlans.ratePlanCharges.basePriceMatrixes,items.ratePlans.ratePlanCharges.chargesDFF,items.ratePlans.ratePlanCharges.pricingMatrixes,items.ratePlans.ratePlanCharges.pricingTiers");
			// Adds totalComponents below lines.charges.chargeComponents of salesOrdersForOrderHub.
			// This is a separate path from the root-level totals.totalComponents listed in UD.
			eaw.i("salesordersfororderhublineschargeschargecomponents", "lines.charges.chargeComponents.totalComponents");
			// The key starts with productchangeorders, without a v2 suffix. Its values begin at
			// AffectedObject and use PascalCase segments, unlike the camelCase v2 entry on the
			// next line.
			eaw.i("productchangeordersaffectedobjectaffecteditemstructurestructurecomponent", "AffectedObject.AffectedItemStructure.StructureComponent.RedlinedReferenceDesignator,AffectedObject.AffectedItemStructure.StructureComponent.RedlinedSubstituteComponent");
			// Supplies the two children of
			// changeOrderAffectedObject.changeOrderAffectedItemStructure.affectedItemStructureComponent
			// that UD's productChangeOrdersV2 string stops short of:
			// affectedItemSubstituteComponent and affectedItemReferenceDesignator.
			eaw.i("productchangeordersv2changeorderaffectedobjectchangeorderaffecteditemstructureaffecteditemstructurecomponent", "changeOrderAffectedObject.changeOrderAffectedItemStructure.affectedItemStructureComponent.affectedItemSubstituteComponent,changeOrderAffectedObject.changeOrderAffectedItemStructure.affectedItemStructureComponent.affectedItemReferenceDesignator");
			// This call and the next give errorMessages for transactionLots.transactionSerials,
			// one call for materialTransactions and one for operationTransactions. That matches
			// the two parallel branches in UD's productionReports string.
			eaw.i("productionreportsmaterialtransactionstransactionlotstransactionserials", "materialTransactions.transactionLots.transactionSerials.errorMessages");
			eaw.i("productionreportsoperationtransactionstransactionlotstransactionserials", "operationTransactions.transactionLots.transactionSerials.errorMessages");
		}
	}
}

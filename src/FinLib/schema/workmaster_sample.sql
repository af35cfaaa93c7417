-- Sample trader: the name of customer C001 of branch HQ.

INSERT INTO Trader VALUES ('HQ', 'C001', 'Sample Trading Sdn Bhd');
